using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Transport;
using NorleNo.Common.Debugger.Transport.DataTransfer;
using NorleNo.Common.Debugger.Transport.GUI;
using NorleNo.Common.Debugger.Transport.Settings;
using PP_Accessor;

namespace NorleNo.Common.Debugger.PPDeviceIO
{
    /// <summary>
    /// Channel over one pod port. Every use of m_port is guarded by m_ppioLock, and the SWV ring
    /// buffer is guarded by m_lock. A channel with a null m_port counts as not acquired.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class CyPPIOChannel : ICyJtagChannel, ICyI2cChannel, ICySpiChannel, ICySwvChannel, ICySwdChannel, IBrinoVexChannel
    {
        #region Constants

        /// <summary>
        /// Passed to every target's Initialize in Acquire. Each instance and each target gets this
        /// same value.
        /// </summary>
        const long HANDLE = 1; // use an arbitrary value since this can be created any number of times
        /// <summary>
        /// Capacity handed to the SWV ring buffer each time Acquire starts SWV reading.
        /// </summary>
        const int DEFAULT_SIZE = 10000;
        #endregion
        #region Members

        #region Protected Members

        protected CyPPIOChannelMgr m_channelMgr;
        #endregion

        #region Private Members

        /// <summary>
        /// Guards m_port, m_targets and m_activeProtocol. EnumerateDevices takes
        /// BrinoVexUtils.TransportLock before this lock, so any other path that needs both must
        /// take them in that order.
        /// </summary>
        private readonly Object m_ppioLock = new Object();
        /// <summary>
        /// Guards m_buffer between the SWV reader thread and RequestSwvPackets.
        /// </summary>
        private readonly Object m_lock = new Object();
        private IBrinoVexTarget[] m_targets;
        private CyPPIOPortWrapper m_port;
        private TelteTiaProgrammer m_programmer;
        private CyTransferProtocol m_activeProtocol;
        private List<Type> m_supportedTransferTypes;
        private Thread m_swvThread;
        private CyRingBuffer m_buffer;
        /// <summary>
        /// Polled by the SWV reader loop. Setting it to true makes the loop exit at its next check.
        /// </summary>
        private volatile bool m_swvThreadAbort;
        private bool m_identify;
        #endregion
        #region SWV events

        // SWV Event handler variables
        private event EventHandler<CySwvEventArgs> m_onPacketsReceived;

        #endregion
        #endregion


        #region Constructor(s)

        public CyPPIOChannel(CyPPIOChannelMgr mgr, String channelName)
        {
            m_channelMgr = mgr;
            Name = channelName;
            m_port = null;
            m_targets = new IBrinoVexTarget[0];
            m_supportedTransferTypes = null;
            m_programmer = new TelteTiaProgrammer();
            m_activeProtocol = CyTransferProtocol.NONE;
            m_swvThreadAbort = false;
        }
        #endregion
        #region IBrinoVexChannel Members
        #region Public Properties

        /// <summary>
        /// Gets the name of this channel.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the serialized string for this channel.
        /// Note: a convenient way to construct such a serialized string is "ChannelMgr.Serialize + ':' + Name"
        /// </summary>
        public string Serialize
        {
            get
            {
                return ChannelMgr.Serialize + ':' + Name;
            }
        }

        /// <summary>
        /// Determines if this channel is acquired.
        /// </summary>
        public bool IsAcquired
        {
            get
            {
                // No need to sync thread, m_port is just a reference
                return (null != m_port);
            }
        }

        /// <summary>
        /// Gets the channel manager for this channel.
        /// </summary>
        public ICyChannelMgr ChannelMgr
        {
            get
            {
                return m_channelMgr;
            }
        }

        /// <summary>
        /// Gets the transport targets available to this channel.
        /// </summary>
        public IEnumerable<IBrinoVexTarget> Targets
        {
            get
            {
                IEnumerable<IBrinoVexTarget> retVal;
                lock (m_ppioLock)
                {
                    // Returns a copy so callers can enumerate while EnumerateDevices swaps or
                    // refines m_targets.
                    retVal = new List<IBrinoVexTarget>(m_targets);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Gets a reference to the programmer on this channel
        /// </summary>
        public ICyProgrammer Programmer
        {
            get
            {
                return m_programmer;
            }
        }

        /// <summary>
        /// Gets the types of transfer protocols supported on this channel
        /// </summary>
        public virtual IEnumerable<Type> SupportedTransferTypes
        {
            get
            {
                List<Type> r;
                // The list is cached only after a successful protocol query. A failed query leaves
                // the cache null, so the next call tries again.
                if (m_supportedTransferTypes == null)
                {
                    r = new List<Type>();
                    lock (m_ppioLock)
                    {
                        // If the port was not open, it is opened just for the query and closed
                        // again below. That way the caller's acquire state is unchanged.
                        var opened = IsAcquired;
                        if (!opened)
                        {
                            AcquireChannel();
                        }
                        // AcquireChannel may have failed, and m_port stays null then. An empty
                        // list comes back and nothing is cached.
                        if (m_port != null)
                        {
                            CyErr err;
                            CyTransferProtocol protocols;
                            string ppioKitString = m_port.GetPortType();

                            err = m_channelMgr.PortMgrWrapper.GetProtocols(ppioKitString, out protocols);
                            if (err.IsOk)
                            {
                                // Each protocol bit maps to one channel interface. A port that
                                // reports I2C and SPI yields both interface types.
                                if ((protocols & CyTransferProtocol.I2C) > 0)
                                    r.Add(typeof(ICyI2cChannel));

                                if ((protocols & CyTransferProtocol.ISSP) > 0)
                                    r.Add(typeof(ICyIsspChannel));

                                if ((protocols & CyTransferProtocol.JTAG) > 0)
                                    r.Add(typeof(ICyJtagChannel));

                                if ((protocols & CyTransferProtocol.SPI) > 0)
                                    r.Add(typeof(ICySpiChannel));

                                if ((protocols & CyTransferProtocol.SWD) > 0)
                                    r.Add(typeof(ICySwdChannel));

                                if ((protocols & CyTransferProtocol.SWV) > 0)
                                    r.Add(typeof(ICySwvChannel));

                                m_supportedTransferTypes = r;
                            }
                            // This is inside the m_port check, so it runs only when the temporary
                            // open succeeded. It then closes that temporary open even if the
                            // protocol query failed.
                            if (!opened)
                            {
                                UnacquireChannel();
                            }
                        }
                    }   // lock(m_ppioLock)
                }   // if(m_supportedTransferTypes == null)
                else
                {
                    r = m_supportedTransferTypes;
                }
                return r;
            }
        }
        /// <summary>
        /// Gets whether this channel is visually identified.
        /// </summary>
        public Boolean VisualIdentify
        {
            get
            {
                return m_identify;
            }
            set
            {
                // m_identify changes only when the pod accepts the parameter. On failure the
                // getter keeps reporting the old state.
                var ok = SetProperty("VISUAL_IDENTIFY", (value ? 1 : 0));
                if (ok) m_identify = value;
            }
        }
        /// <summary>
        /// Gets the operating frequency of the transport channel [in MHz]
        /// 
        /// If the frequency cannot be retrieved from the port status, 0 is returned
        /// </summary>
        public double OperatingFrequency
        {
            get
            {
                double operFreq = 0;
                lock (m_ppioLock)
                {
                    if (m_port != null)
                    {
                        Dictionary<String, Object> settings;
                        var err = m_port.GetStatus(out settings);
                        object freq;
                        if (err.IsOk && settings.TryGetValue("FREQUENCY", out freq))
                        {
                            // The raw status value is taken to be in Hz, so 24000000 becomes 24.0
                            // MHz. An unparsable value gives 0.
                            if (Double.TryParse(freq.ToString(), out operFreq))
                            {
                                // return the value in Mhz
                                operFreq = operFreq / 1000000.0;
                            }
                            else
                            {
                                operFreq = 0;
                            }
                        }
                    }
                }
                return operFreq;
            }
        }

        /// <summary>
        /// Gets whether or not the target interface is powered
        /// </summary>
        public BrinoVexPowered TargetInterfacePowered
        {
            get
            {
                // Stays NOT_ENABLED when the port is closed, the status fails or VOLTAGE_ADC is
                // missing.
                var ppioPowered = BrinoVexPowered.NOT_ENABLED;
                lock (m_ppioLock)
                {
                    if (m_port != null)
                    {
                        Dictionary<String, Object> settings;
                        var err = m_port.GetStatus(out settings);
                        object v;
                        if (err.IsOk && settings.TryGetValue("VOLTAGE_ADC", out v))
                        {
                            double vAdc;
                            if (Double.TryParse(v.ToString(), out vAdc))
                            {
                                // The VOLTAGE_ADC reading is compared as a raw number. Between
                                // 1600 and 5700 (exclusive) counts as powered and below 600 as
                                // unpowered. Readings from 600 to 1600 and from 5700 up fall in
                                // neither range and stay NOT_ENABLED.
                                if ((vAdc < 5700) && (vAdc > 1600))
                                    ppioPowered = BrinoVexPowered.ENABLED;  // power is supplied
                                else if (vAdc < 600)
                                    ppioPowered = BrinoVexPowered.DISABLED; // power is not supplied
                            }
                        }
                    }
                }
                return ppioPowered;
            }
        }

        /// <summary>
        /// Gets status report for this Channel.
        /// A description of the status of the transport channel
        /// </summary>
        public String GetStatusReport(bool justVersion)
        {
            string ret = String.Empty;
            CyVersionStatus ppioFwCheck;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    // With justVersion set, or if the status call fails, only the version text is
                    // returned. Otherwise each status entry is printed as one "key = value" line,
                    // then a blank line, then the version text.
                    m_port.GetPortVersion(out ppioFwCheck, out ret);

                    if (!justVersion)
                    {
                        Dictionary<string, object> ppioParams;
                        CyErr err = m_port.GetStatus(out ppioParams);
                        if (err.IsOk)
                        {
                            var details = new System.Text.StringBuilder();
                            foreach (var param in ppioParams)
                            {
                                details.AppendLine(String.Format("{0} = {1}", param.Key, param.Value));
                            }
                            details.AppendLine();
                            details.AppendLine(ret);
                            ret = details.ToString();
                        }   // if( err.IsOk )
                    }   // if( !justVersion )
                }   // if (m_port != null)
            }
            return ret;
        }

        /// <summary>
        /// Returns false without showing any configuration when the port is closed, because the
        /// port type is needed to pick the settings.
        /// </summary>
        public bool ConfigureProperties()
        {
            var portType = String.Empty;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    portType = m_port.GetPortType();
                }
            }
            if (portType == String.Empty)
                return false;

            // Wrapper around the application plugin logic so configuring
            // properties can be done independently of creating a channel 
            return SolmeRexPlugin.GetAppPlugin().ConfigureChannel(portType);
        }

        /// <summary>
        /// Applies properties to PPIO for this channel.
        /// </summary>
        public bool ApplyAllProperties()
        {
            // The port type is read under the lock, but the plugin call is made outside it so no
            // lock is held during that call.
            var protocol = CyTransferProtocol.NONE;
            var portType = String.Empty;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    portType = m_port.GetPortType();
                }
            }
            if (portType != String.Empty)
            {
                protocol = SolmeRexPlugin.GetAppPlugin().GetSelectedProtocol(portType);
            }


            var success = false;
            // NONE means the port was closed or nothing was selected, and false is returned
            // without touching the pod. Otherwise m_port is used again here without a new null
            // check.
            if (protocol != CyTransferProtocol.NONE)
            {
                lock (m_ppioLock)
                {
                    success = (m_port != null) && m_port.ApplySettings(protocol).IsOk;
                    if (success)
                    {
                        m_activeProtocol = protocol;
                    }
                }
            }
            return success;
        }

        #region SetProperty
        /// <summary>
        /// Sets a single property on the transport channel.
        /// </summary>
        /// <param name="prop">the property name/identifier</param>
        /// <param name="value">the value to set the property to</param>
        /// <remarks>Applies to all instances of a same transport channel</remarks>
        /// <returns></returns>
        public bool SetProperty(string prop, int value)
        {
            var success = false;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    // Settings are saved only after the pod accepts the value.
                    success = m_port.SetParameter(prop, value).IsOk;
                    if (success)
                    {
                        // Also update the persistent settings 
                        // This is possible because we only apply the port go channel settings
                        // and there is no user choice
                        m_channelMgr.PortMgrWrapper.SaveSettings(CyPortSettingsControl.SettingsFile);
                    }
                }
            }
            return success;
        }
        #endregion
        #region EnumerateDevices
        /// <summary>
        /// Enumerates all of the targets attached to this channel.
        /// </summary>
        public bool EnumerateDevices()
        {
            var retVal = false;
            // Returns false without touching m_targets when the port is closed. The return value
            // means "the target list changed".
            if (m_port != null)
            {
                CyErr err;
                var oldTargets = new IBrinoVexTarget[0];
                var foundTargets = new String[0];
                lock (m_ppioLock)
                {
                    // I2C and SPI have no device query, so one placeholder device with ID 0 is
                    // reported.
                    if (m_activeProtocol == CyTransferProtocol.I2C || m_activeProtocol == CyTransferProtocol.SPI)
                    {
                        //fake the devices
                        foundTargets = new String[] { "0" };
                        err = CyErr.Ok;
                    }
                    else
                    {
                        err = m_port.EnumerateDevices(out foundTargets);
                    }
                    oldTargets = m_targets;
                }

                if (err.IsOk)
                {
                    var newTargets = new IBrinoVexTarget[foundTargets.Length];
                    var transportManager = BrinoVexPlugin.GetAppPlugin().TransportManager;

                    // Note: Our basic assumption here is that the list is in the same order.
                    retVal = oldTargets.Length != foundTargets.Length;
                    for (var i = 0; i < foundTargets.Length; i++)
                    {
                        // Target ID as returned from PPIO is in hex
                        uint deviceId;
                        // An entry that does not parse as hex leaves a null slot in newTargets and
                        // by itself does not set retVal.
                        var success = UInt32.TryParse(foundTargets[i], NumberStyles.HexNumber, null,
                                                      out deviceId);
                        if (success)
                        {
                            // Get the old target that may be of a more specific class
                            var oldTarget = (oldTargets.Length > i) ? oldTargets[i] as ICyUsableTarget : null;

                            // Preserve target if we have seen it before
                            if ((oldTargets.Length > i) &&                               // old target list is long enough
                                (((oldTargets[i] != null) && (oldTargets[i].SiliconID == deviceId)) ||                // old target identifier matches new
                                 ((oldTarget != null) &&                             // or old target is of type that can provide a better identifier
                                  (oldTarget is ICySupportedTarget) &&                   // matches the Galdenia technology device
                                  (((ICySupportedTarget)oldTarget).GaldeniaSiliconID == deviceId))))
                            {
                                newTargets[i] = oldTargets[i];

                                // If this target was previously unusable, then might as well try it out
                                if ((oldTarget != null) && (oldTarget.Handle == -1))
                                {
                                    oldTarget.CanUse = true;
                                }
                            }
                            else
                            {
                                retVal = true; // something changed about the target list
                                newTargets[i] = transportManager.CreateTarget(deviceId, this); // create the target
                                // The target may be usable
                                if (oldTarget != null)
                                {
                                    oldTarget.CanUse = true;
                                }
                            }   // if/else
                        } // if( success )
                    }   // for (i)

                    // TransportLock is taken before m_ppioLock. The target list is replaced and
                    // refined with both held.
                    lock (BrinoVexUtils.TransportLock)
                    {
                        lock (m_ppioLock)
                        {
                            // When nothing changed the existing array stays, so only its
                            // unsupported entries can be refined.
                            if (retVal)
                            {
                                m_targets = newTargets;
                            }

                            // See if we can refine ourselves
                            for (var i = 0; i < m_targets.Length; i++)
                            {
                                if (m_targets[i] is CyUnsupportedTarget)
                                {
                                    // Not sure, but this could be refined
                                    var refinedTarget = transportManager.TryRefineTarget(m_targets[i]) as ICyUsableTarget;

                                    // Only a new refined object, different from the input,
                                    // replaces the entry.
                                    if ((refinedTarget != null) && (! ReferenceEquals(refinedTarget, m_targets[i])))
                                    {
                                        // This target can be used
                                        refinedTarget.CanUse = true;
                                        m_targets[i] = refinedTarget;
                                    }
                                }
                            }   // for
                        }   // lock(m_ppioLock)
                    }   // lock(transportMgr)
                }
                else
                {
                    // If enumeration failed for any reason, then the list is no longer valid
                    lock (m_ppioLock)
                    {
                        // A failed enumeration clears the list. It counts as a change only if
                        // targets were known before.
                        if (m_targets.Length != 0)
                        {
                            retVal = true;
                            m_targets = new IBrinoVexTarget[0];
                        }
                    }   // lock(m_ppioLock)
                }
            }
            return retVal;
        }
        #endregion
        #region PortAcquire
        /// <summary>
        /// Acquires our target for data transfers
        /// </summary>
        public CyErr PortAcquire(CyPortAcquireData portAcquireData)
        {
            CyErr result;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    CyAcquireTarget data;
                    // Any value other than PRIVONO3_TEST or PRIVONO3_DEBUG maps to PRIVONO5_TEST.
                    if (portAcquireData == CyPortAcquireData.PRIVONO3_TEST)
                    {
                        data = CyAcquireTarget.PRIVONO3_PRIVONO5_TEST;
                    }
                    else if (portAcquireData == CyPortAcquireData.PRIVONO3_DEBUG)
                    {
                        data = CyAcquireTarget.PRIVONO3_PRIVONO5_DEBUG;
                    }
                    else
                    {
                        data = CyAcquireTarget.PRIVONO5_TEST;                        
                    }
                    result = m_port.PortAcquire(data);
                    // Runs while m_ppioLock is held, so other pod calls wait during this pause
                    // too.
                    Thread.Sleep(100); // brief sleep time to allow the pod acquire to set up
                }
                else
                {
                    result = new CyErr("Port has not been opened");
                }
            }
            return result;
        }
        #endregion

        #region AcquireChannel
        /// <summary>
        /// Gets a hard lock on this at a transport level.
        /// In this case, we simply try to acquire exclusive access to the PPIO
        /// </summary>
        public CyErr AcquireChannel()
        {
            CyErr err = CyErr.Ok;

            lock (m_ppioLock)
            {
                // Calling this again while open is a no-op and returns Ok.
                if (m_port == null)
                {
                    //use the PPDeviceIO to open and acquire the port
                    err = m_channelMgr.PortMgrWrapper.OpenPort(Name, out m_port);
                }
            }

            return err;
        }
        #endregion

        #region UnacquireChannel
        /// <summary>
        /// Releases a lock previously acquired with "AcquireChannel".
        /// </summary>
        public CyErr UnacquireChannel()
        {
            CyErr retVal;

            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    retVal = m_channelMgr.PortMgrWrapper.ClosePort(m_port);
                    // m_port is cleared even if closing failed, so the channel reads as unacquired
                    // either way.
                    m_port = null;
                }
                else
                {
                    retVal = CyErr.Ok; // it was never open because we never acquired it...so just say ok
                }
            }

            return retVal;
        }
        #endregion

        #region Swv Data Reading Thread
        /// <summary>
        /// This function will be run on a separate thread that
        /// will continuously poll the SWV port for new data and
        /// enter it into the mm_buffer object that will eventually be
        /// read by the user
        /// </summary>
        private void ReadSwvData()
        {
            var results = (byte[])null;
            var result = CyErr.Ok;
            // The loop keeps running while m_port is null, and it sleeps only when the port is
            // open, so a closed port makes it spin until aborted.
            while (!m_swvThreadAbort)
            {
                if (m_port != null)
                {
                    // Call a function in PPIO that will either return
                    // nothing if there are no new packets, or a single
                    // SWV packet
                    // Follow this up by placing the SWV packet into a ring
                    // buffer to be used by anyone
                    lock (m_ppioLock)
                    {
                        result = (m_port != null) ? m_port.RequestSwvPackets(out results) : new CyErr("Port has not been opened");
                    }
                    if (result.IsOk)
                    {
                        if (results != null)
                        {
                            // Each byte goes into the ring buffer under m_lock so
                            // RequestSwvPackets never reads a half-filled batch.
                            lock (m_lock)
                            {
                                for (int i = 0; i < results.Length; i++)
                                {
                                    m_buffer.WriteToBuffer(results[i]);
                                }
                            }
                        }
                    }
                    // sleep a bit so we aren't wasting too much CPU on this thread
                    Thread.Sleep(20);
                }   // if (m_port != null)
            }
        }
        #endregion

        #region Acquire
        /// <summary>
        /// After a channel has been acquired, call this function to acquire
        /// a target on that channel.
        /// </summary>
        public CyErr Acquire(ICyUsableTarget target)
        {
            // SWV reading is started only when the active protocol has the SWV bit set. A new
            // buffer and a new thread are created on every Acquire.
            if ((m_activeProtocol & CyTransferProtocol.SWV) > CyTransferProtocol.NONE)
            {
                if (m_swvThread != null)
                {
                    m_swvThreadAbort = true;
                    m_swvThread.Join();
                }
                if (m_swvThreadAbort == true)
                {
                    m_swvThreadAbort = false;
                }
                m_buffer = new CyRingBuffer(DEFAULT_SIZE);

                m_swvThread = new Thread(new ThreadStart(ReadSwvData));
                m_swvThread.Start();
            }

            var err = CyErr.Ok;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    // The programmer is pointed at the current port on each acquire, because
                    // m_port changes whenever the channel is reopened.
                    m_programmer.SetPortReference(m_port);
                }
                else
                {
                    err = new CyErr("Channel is not acquired");
                }
            }
            if (err.IsOk)
            {
                err = target.Initialize(HANDLE);
            }
            return err;
        }
        #endregion
        #region Unacquire
        /// <summary>
        /// When done using the target, call this function to unnacquire the
        /// target on a channel.
        /// </summary>
        public CyErr Unacquire(ICyUsableTarget target)
        {
            // Only signals the reader thread. It does not wait for the thread to exit.
            m_swvThreadAbort = true;   // kills the swv thread if it is running
            CyErr err;
            if (m_port == null)
            {
                err = new CyErr("Channel is not acquired");
            }
            else
            {
                err = target.UnInitialize();
            }
            return err;
        }
        #endregion
        #region IsTransportActive
        /// <summary>
        /// This will check to see if the transport protocol is set to
        /// accept jtag/swv packets/etc or not.
        /// </summary>
        public bool IsTransportActive<T>() where T : IBrinoVexChannel
        {
            var transportActive = false;
            CyTransferProtocol ppioProtocol;
            lock (m_ppioLock)
            {
                ppioProtocol = m_activeProtocol;
            }

            // The match is on the exact protocol value. In SWV mode both SWV and SWD channels
            // count as active.
            switch (ppioProtocol)
            {
                case CyTransferProtocol.JTAG:
                    transportActive = typeof(T) == typeof(ICyJtagChannel);
                    break;
                case CyTransferProtocol.SWD:
                    transportActive = typeof(T) == typeof(ICySwdChannel);
                    break;
                case CyTransferProtocol.SWV:
                    transportActive = (typeof(T) == typeof(ICySwvChannel)) || (typeof(T) == typeof(ICySwdChannel));
                    break;
                case CyTransferProtocol.I2C:
                    transportActive = typeof(T) == typeof(ICyI2cChannel);
                    break;
                case CyTransferProtocol.SPI:
                    transportActive = typeof(T) == typeof(ICySpiChannel);
                    break;
                case CyTransferProtocol.ISSP:
                    transportActive = typeof(T) == typeof(ICyIsspChannel);
                    break;
                default:
                    transportActive = false;
                    break;
            }
            return transportActive;
        }
        #endregion

        #region ResetDevices

        /// <summary>
        /// Resets all devices in the channel
        /// </summary>
        /// <returns></returns>
        public CyErr ResetDevices()
        {
            CyErr retVal;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    // The meaning of the arguments false and 10 depends on the port wrapper.
                    retVal = m_port.ToggleReset(false,10);
                }
                else
                {
                    retVal = new CyErr("Port has not been opened");
                }
            }
            return retVal;
        }
        #endregion
        #endregion
        #endregion
        #region ICyJtagChannel Members

        /// <summary>
        /// Gets the JTAG chain derived from the targets in order acquired by the plugin when last was last
        /// enumerated.  This property does not cause an enumerate to happen, to do so would require
        /// acquire calls which are not guaranteed to work. So, always call "EnumerateDevices" first.
        /// The first target is the closest to the TDO/pin 1 of the header.
        /// </summary>
        public IEnumerable<ICyJtagTarget> JtagChain
        {
            get
            {
                // Reads the Targets copy, so the chain follows the last EnumerateDevices order.
                foreach (var t in Targets)
                {
                    // If it is JTAG then return it
                    if (t is ICyJtagTarget)
                    {
                        yield return (ICyJtagTarget)t;
                    }
                }
            }
        }


        /// <summary>
        /// Runs a jtag packet along the scan chain hosted by this plugin
        /// </summary>
        /// <param name="target">the device in the scan chain that is to receive these packets</param>
        /// <param name="packets">the packets that are to be sent, somtimes change depending on JTAG chain</param>
        /// <returns>whether the packets were successfully sent</returns>
        public CyErr SendPacket(ICyJtagTarget target, IEnumerable<CyJtagPacket> packets)
        {
            LinkedList<CyPair<int, int>> indicies;
            // Convert binary data back into a byte[]
            var bytesToSend = BrinoVexUtils.ConvertToByteStream(packets, JtagChain, target, out indicies);
            byte[] bytesReturned;
            var err = CyErr.Ok;

            lock (m_ppioLock)
            {
                // m_port is used without a null check, so the channel must be acquired first.
                err = m_port.SendJtagPacket(bytesToSend, out bytesReturned);
            }

            if (err.IsOk)
            {
                err = BrinoVexUtils.ExtractJtagResultData(packets, bytesReturned, indicies);
            }
            return err;
        }

        #endregion
        #region ICySwdChannel Members
        /// <summary>
        /// Runs Serial wire debug packets on the SWD port
        /// </summary>
        /// <param name="target">the device in the scan chain that is to receive these packets</param>
        /// <param name="packets">the packets that are to be sent, somtimes change depending on JTAG chain</param>
        /// <returns>whether the packets were successfully sent</returns>
        public CyErr SendPacket(ICySwdTarget target, IEnumerable<CySwdPacket> packets)
        {
            LinkedList<int> indicies;
            // Convert binary data back into a byte[]
            var bytesToSend = BrinoVexUtils.ConvertToByteStream(packets, out indicies);
            byte[] bytesReturned;
            var err = CyErr.Ok;

            lock (m_ppioLock)
            {
                err = m_port.SendSwdPacket(bytesToSend, out bytesReturned);
            }

            if (err.IsOk)
            {
                err = BrinoVexUtils.ExtractSwdResultData(packets, bytesReturned, indicies);
            }
            return err;
        }
        #endregion
        #region ICySwvChannel Members

        #region OnPacketsReceived
        /// <summary>
        /// Fires when SWV packets are received from the device
        /// and have been processed
        /// </summary>
        public event EventHandler<CySwvEventArgs> OnPacketsReceived
        {
            add
            {
                m_onPacketsReceived += value;
            }
            remove
            {
                m_onPacketsReceived -= value;
            }
        }

        #endregion

        #region ConfigureSwvSettings
        /// <summary>
        /// Sets the clock speed and data encoding scheme for SWV.  PPIO currently
        /// only supports manchester encoding
        /// </summary>
        /// <param name="clock">the clock speed for the SWV transmit line</param>
        /// <param name="encoding">the encoding scheme for LSB or manchester</param>
        /// <returns></returns>
        public bool ConfigureSwvSettings(Int32 clock, CySwvEncoding encoding)
        {
            // Always reports success and stores neither argument.
            return true;
        }
        #endregion

        #region RequestSwvPackets
        /// <summary>
        /// PPIO does not currently support event driven SWV.   In order to receive SWV packets while using PPIO
        /// hardware, one must do a "busy-wait" type of polling scenario that will poll the device until the timeout is up
        /// This function waits up to timeout-ms for the SWV reading thread to place data in the ring buffer,
        /// then returns all data in the buffer.
        /// </summary>
        /// <param name="result">the results from the SWV syncronized port request</param>
        /// <param name="timeoutMilliseconds">the number of milliseconds to wait for the request to timeout</param>
        /// <returns>whether the packet request was successful or not</returns>
        public CyErr RequestSwvPackets(out byte[] result, UInt32 timeoutMilliseconds)
        {
            var err = CyErr.Ok;
            // Results as a byte array returned by the SWV port data thread
            result = new byte[0]; // set the default value
            // Tested as a bit flag against SWV. The buffer exists only if Acquire ran in SWV mode.
            if (((m_activeProtocol & CyTransferProtocol.SWV) > CyTransferProtocol.NONE) && (m_buffer != null))
            {
                // Here, we simply want to wait timeoutMilliseconds to let the data
                // thread do its work.   After we allow that time, then simply return
                // the buffer as is

                // Wait here until we get enough data or until the timeout has been reached
                const uint WAIT_TIME_MILISECONDS = 10; // how much time to wait every iteration of the while loop
                lock (m_lock)
                {
                    // Waits in steps of at most 10 ms until data arrives or the time runs out.
                    // With a timeout of 0 the buffer is drained at once without waiting.
                    // Monitor.Wait gives up m_lock while waiting so the reader thread can write.
                    while (timeoutMilliseconds > 0 && m_buffer.Count == 0)
                    {
                        var interval = System.Math.Min(WAIT_TIME_MILISECONDS, timeoutMilliseconds);
                        timeoutMilliseconds -= interval;
                        Monitor.Wait(m_lock, (int)interval);
                    }

                    // At this point, either we've timed out, or we have data
                    result = new byte[m_buffer.Count];
                    var count = 0;
                    var readOkay = false;
                    while (m_buffer.Count > 0)
                    {
                        byte packetByte;
                        readOkay = m_buffer.ReadFromBuffer(out packetByte);
                        if (readOkay)
                        {
                            result[count++] = packetByte;
                        } // if okay
                    }
                } // lock buffer
            }
            else
            {
                err = new CyErr("Active channel is not in SWV mode");
            }
            return err;
        }

        #endregion
        #region ForceSync Members
        /// <summary>
        /// Synchronize SWV and Core's clocks
        /// </summary>
        public void ForceSync()
        {

        }
        #endregion

        #endregion
        #region ICyI2cChannel Members
        /// <summary>
        /// Sends an I2C packet across the I2C bus
        /// </summary>
        /// <param name="target">the target to send this data on</param>
        /// <param name="packet">the packet to send across the I2C bus</param>
        /// <returns>if sending was successful or not</returns>
        public CyErr SendPacket(ICyI2cTarget target, CyI2cPacket packet)
        {
            int bytesToRead;

            // Convert binary data back into a byte[]
            var bytesToSend = BrinoVexUtils.ConvertToByteStream(packet, out bytesToRead);
            byte[] bytesReturned;
            var err = CyErr.Ok;

            lock (m_ppioLock)
            {
                // Needs an open port, because m_port is not null-checked.
                err = m_port.SendI2CPacket(bytesToSend, bytesToRead, out bytesReturned);
            }

            if (err.IsOk)
            {
                err = BrinoVexUtils.ExtractI2cResultData(packet, bytesReturned, bytesToRead);
            }
            return err;
        }

        /// <summary>
        /// Gets handler for data transfer according to settings
        /// </summary>
        /// <param name="settings">settings for I2C</param>
        /// <returns>Transport Handler to perform data operations</returns>
        public CyI2cTransportHandler GetTransportHandler(ICyI2cSettings settings)
        {
            CyPortSettingsControl settingsControl;
            var err = CyErr.Ok;
            lock (m_ppioLock)
            {
                // m_port.GetPortType is called without a null check, so an unacquired channel
                // fails here.
                err = m_channelMgr.PortMgrWrapper.GetSettings(m_port.GetPortType(), CyTransferProtocol.I2C,
                                                              out settingsControl);
            }

            CyI2cTransportHandler handler;
            if (err.IsOk)
            {
                var options = new BrinoVexOptionsWrapper(settingsControl);
                var optionsWrapper = new CyI2cOptionsWrapper(this, settings, options);
                handler = new CyI2cTransportHandler(this, optionsWrapper);
            }
            else
            {
                // A null handler means the port settings could not be loaded for I2C.
                handler = null;
            }
            return handler;
        }

        /// <summary>
        /// Applies and configures settings to the transport
        /// for I2C. This will open any appropriate dialogs.
        /// </summary>
        /// <param name="settings">the I2C settings to appy</param>
        /// <returns>CyErr.Ok if successful, else err</returns>
        public CyErr ApplyI2cSettings(ICyI2cSettings settings)
        {
            CyErr retVal;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    // The settings argument is not used. The pod applies its stored I2C settings
                    // and they are saved only on success.
                    retVal = m_port.ApplySettings(CyTransferProtocol.I2C);
                    if (retVal.IsOk)
                    {
                        m_activeProtocol = CyTransferProtocol.I2C;
                        m_channelMgr.PortMgrWrapper.SaveSettings(CyPortSettingsControl.SettingsFile);
                    }
                }
                else
                {
                    retVal = new CyErr("Port has not been opened");
                }
            }
            return retVal;
        }
        #endregion

        #region ICySpiChannel Members
        /// <summary>
        /// Sends a SPI packet on the registered channel
        /// </summary>
        /// <param name="packet">the packet to be sent</param>
        /// <param name="target">the target to send on</param>
        /// <returns>whether the transaction was successful</returns>
        public CyErr SendPacket(CySpiPacket packet, ICySpiTarget target)
        {
            byte[] bytesRead;
            var err = CyErr.Ok;
            lock (m_ppioLock)
            {
                // The meaning of the first argument, 10, depends on the port wrapper. DataOut is
                // set only on success.
                err = m_port.SendSpiPacket(10, packet.DataIn, out bytesRead);
            }

            if (err.IsOk)
            {
                packet.DataOut = bytesRead;
            }
            return err;
        }
        /// <summary>
        /// Gets handler for data transfer according to settings
        /// </summary>
        /// <param name="settings">settings for SPI</param>
        /// <returns>Transport Handler to perform data operations</returns>
        public CySpiTransportHandler GetTransportHandler(ICySpiSettings settings)
        {
            CyPortSettingsControl settingsControl;
            CySpiTransportHandler handler;
            var err = CyErr.Ok;
            lock (m_ppioLock)
            {
                // Needs an open port, because m_port is not null-checked.
                err = m_channelMgr.PortMgrWrapper.GetSettings(m_port.GetPortType(), CyTransferProtocol.SPI,
                                                              out settingsControl);
            }

            if (err.IsOk)
            {
                var options = new BrinoVexOptionsWrapper(settingsControl);
                handler = new CySpiTransportHandler(this, options, settings);
            }
            else
            {
                handler = null;
            }
            return handler;
        }

        /// <summary>
        /// Applies and configures settings to the transport
        /// for SPI. This will open any appropriate dialogs.
        /// </summary>
        /// <param name="settings">the SPI settings to appy</param>
        /// <returns>CyErr.Ok if successful, else err</returns>
        public CyErr ApplySpiSettings(ICySpiSettings settings)
        {
            CyErr retVal;
            lock (m_ppioLock)
            {
                if (m_port != null)
                {
                    // The settings argument is not used. The pod's stored SPI settings are applied
                    // and saved only on success.
                    retVal = m_port.ApplySettings(CyTransferProtocol.SPI);
                    if (retVal.IsOk)
                    {
                        m_activeProtocol = CyTransferProtocol.SPI;
                        m_channelMgr.PortMgrWrapper.SaveSettings(CyPortSettingsControl.SettingsFile);
                    }
                }
                else
                {
                    retVal = new CyErr("Port has not been opened");
                }
            }
            return retVal;
        }

        #endregion
        #region Misc Functions
        /// <summary>
        /// Closes the port and signals the SWV reader thread to stop.
        /// </summary>
        public void Dispose()
        {
            m_swvThreadAbort = true;
            if (m_port != null)
            {
                UnacquireChannel();
            }
        }

        #endregion

        #region PPIO specific properties and methods

        /// <summary>
        /// Returns the PPIO port type that is being used for this channel.
        /// </summary>
        public string PortType
        {
            get
            {
                string result;
                lock (m_ppioLock)
                {
                    // An empty string means the port is not open.
                    result = (m_port != null) ? m_port.GetPortType() : String.Empty;
                }
                return result;
            }
        }

        internal CyErr GetPortVersion(out CyVersionStatus status, out string msg)
        {
            CyErr err = CyErr.Ok;
            lock (m_ppioLock)
            {
                // When the port is closed, STATUS_UNKNOWN and an empty message are returned with
                // the error.
                if (m_port != null)
                {
                    err = m_port.GetPortVersion(out status, out msg);
                }
                else
                {
                    err = new CyErr("Port is not opened");
                    status = CyVersionStatus.STATUS_UNKNOWN;
                    msg = string.Empty;
                }
            }
            return err;
        }
        #endregion
    }
}
