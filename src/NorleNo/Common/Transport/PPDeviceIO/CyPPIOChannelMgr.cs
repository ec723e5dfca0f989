/*
 * Builds and maintains the list of programmer channels. The constructor creates the port manager
 * wrapper, restores its settings and subscribes to port-list changes. It then runs the first
 * `UpdateChannels` either on the calling thread or on a thread-pool worker, with `m_barrier`
 * tracking that worker. `UpdateChannels` asks for ports that support firmware download and reuses
 * existing channel objects by name. It probes new ports for version compatibility, keeps
 * incompatible ones apart, swaps the lists under `BrinoVexUtils.TransportLock`, disposes channels
 * whose port vanished and raises the added/removed events. Messages are sent through the
 * synchronizer so they are written on its thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using PP_Accessor;

namespace NorleNo.Common.Transport.PPDeviceIO
{
    /// <summary>
    /// Channel manager for Port Programmer compatible hardware
    /// </summary>
    [Guid("04122B73-0D10-4612-A460-CAEDC0F8101D")]
    public class CyPPIOChannelMgr : ICyChannelMgr, IDisposable
    {
        private const string SERIALIZED_NAME = "PPIO";
        private const string PROGRAMMER_SETTINGS_FILE = "ppdeviceio.xml";

        /// <summary>
        /// Backing delegates for the public events; the accessors below change them under
        /// `TransportLock`, and `UpdateChannels` raises them only after the new lists are in place.
        /// </summary>
        private event EventHandler<EventArgs> m_addedEvt;
        private event EventHandler<EventArgs> m_removedEvt;
        /// <summary>
        /// Signalled whenever no background load is pending; `Dispose` waits on it before tearing
        /// down channels.
        /// </summary>
        private System.Threading.ManualResetEvent m_barrier;
        private CyThreadSynchronizer m_synchronizer;
        /// <summary>
        /// Replaced as a whole by `UpdateChannels` rather than edited in place; readers get a copy
        /// through `Channels`.
        /// </summary>
        private LinkedList<IBrinoVexChannel> m_channels;
        /// <summary>
        /// Ports whose version check cleared the `Compatible` bit; this list is rebuilt on every
        /// update and is never exposed through `Channels`.
        /// </summary>
        private LinkedList<IBrinoVexChannel> m_invalidChannels;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="synchronizer">thread synchronizer</param>
        /// <param name="forceLoad">
        /// True loads ports now rather than on a separate thread. False loads ports
        /// on a separate thread.
        /// </param>
        /// <param name="enableLogging">True enables transaction logging. False disables it.</param>
        /// <param name="err">output error status</param>
        public CyPPIOChannelMgr(CyThreadSynchronizer synchronizer, bool forceLoad, bool enableLogging, out CyErr err)
        {
            // Starts signalled so that `Dispose` does not block when the load runs synchronously
            // or the wrapper fails to start.
            m_barrier = new System.Threading.ManualResetEvent(true);

            m_synchronizer = synchronizer;
            m_channels = new LinkedList<IBrinoVexChannel>();
            m_invalidChannels = new LinkedList<IBrinoVexChannel>();

            try
            {
                // If this constructor throws, the catch below turns the exception into `err` and
                // `PortMgrWrapper` stays null, which is why `Dispose` checks it for null.
                PortMgrWrapper = new CyPPIOPortMgrWrapper(enableLogging, out err);

                if (err.IsOk)
                {
                    PortMgrWrapper.RestoreSettings(SettingsFilePath);
                    // Subscribed before the first load, so a port change can start
                    // `UpdateChannels` while the initial one runs; the `Synchronized` attribute on
                    // that method makes the two run one after the other.
                    PortMgrWrapper.OnPortListChanged += HandlePortListChanged;

                    // Only create a thread in the graphical application and when loading is not forced.
                    if (CyApp.GetCurrentApp().IsGraphical && !forceLoad)
                    {
                        // Reset before queueing so that a `Dispose` arriving during the load waits
                        // until the worker calls `Set`.
                        m_barrier.Reset();

                        System.Threading.ThreadPool.QueueUserWorkItem(delegate(object o)
                            {
                                System.Threading.ManualResetEvent barrier = (System.Threading.ManualResetEvent)o;

                                UpdateChannels();

                                barrier.Set();
                            }, m_barrier);
                    }
                    else
                    {
                        UpdateChannels();
                    }
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex);
            }
        }

        public string Serialize { get { return SERIALIZED_NAME; } }

        /// <summary>
        /// GUID that identifies this transport type.
        /// </summary>
        public Guid Guid { get { return typeof(CyPPIOChannelMgr).GUID; } }

        bool ICyChannelMgr.IsSimulation { get { return false; } }

        public IEnumerable<IBrinoVexChannel> Channels
        {
            get
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    // Returns a snapshot copy, so callers can enumerate it while `UpdateChannels`
                    // swaps `m_channels`.
                    return new List<IBrinoVexChannel>(m_channels);
                }
            }
        }

        /// <summary>
        /// Path to settings file.
        /// </summary>
        public string SettingsFilePath
        {
            get { return CyPortSettingsControl.SettingsFilePath; }
        }

        public event EventHandler<EventArgs> ChannelAddedEvent
        {
            add
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_addedEvt += value;
                }
            }
            remove
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_addedEvt -= value;
                }
            }
        }

        public event EventHandler<EventArgs> ChannelRemovedEvent
        {
            add
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_removedEvt += value;
                }
            }
            remove
            {
                lock (BrinoVexUtils.TransportLock)
                {
                    m_removedEvt -= value;
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes this manager.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~CyPPIOChannelMgr()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes this manager.
        /// </summary>
        /// <param name="wasUser">True, if from Dispose(). False, if from destructor.</param>
        protected virtual void Dispose(bool wasUser)
        {
            // Only the `Dispose()` path does any work; the finalizer path releases nothing.
            if (wasUser)
            {
                if (PortMgrWrapper != null)
                {
                    // Unsubscribing first keeps port changes from starting another
                    // `UpdateChannels` during teardown.
                    PortMgrWrapper.OnPortListChanged -= HandlePortListChanged;
                }

                // Blocks until a constructor-queued load has finished, so that load cannot replace
                // `m_channels` after it is disposed and set to null.
                m_barrier.WaitOne();

                // The cast holds because `UpdateChannels` only ever adds `CyPPIOChannel` objects
                // or reuses ones already in the list.
                foreach(CyPPIOChannel c in m_channels)
                {
                    c.Dispose();   
                }
                m_channels = null;
                m_invalidChannels = null;

                if (PortMgrWrapper != null)
                {
                    PortMgrWrapper.Dispose();
                }
                PortMgrWrapper = null;

                m_synchronizer = null;
                m_barrier.Close();
                m_barrier = null;
            }
        }

        #endregion

        internal CyPPIOPortMgrWrapper PortMgrWrapper { get; private set; }

        /// <summary>
        /// Both arguments are ignored; every change triggers a full rebuild from the current port
        /// list.
        /// </summary>
        private void HandlePortListChanged(string msg, bool added)
        {
            UpdateChannels();
        }

        /// <summary>
        /// Locks on this instance, so the background load and port-change callbacks rebuild one at
        /// a time, while `TransportLock` is held only for the short reads and swaps.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void UpdateChannels()
        {
            bool changed = false;
            // Each port matched by name is removed from this copy, so what is left at the end is
            // the channels whose port is gone; these are disposed and signal removal.
            LinkedList<IBrinoVexChannel> prevChannels = new LinkedList<IBrinoVexChannel>(m_channels);
            LinkedList<IBrinoVexChannel> newChannels = new LinkedList<IBrinoVexChannel>();
            LinkedList<IBrinoVexChannel> newInvalidList = new LinkedList<IBrinoVexChannel>();
            LinkedList<IBrinoVexChannel> prevInvalid = new LinkedList<IBrinoVexChannel>(m_invalidChannels);

            CyTransferProtocol wantedFlags = CyTransferProtocol.FIRMWARE_DOWNLOAD;
            string[] ports;

            // ignore the err value, if ports is null, it will be taken care of below
            var err = PortMgrWrapper.GetPorts(wantedFlags, out ports);
            // When `GetPorts` yields null the loop is skipped. For example, with old channels A
            // and B, `newChannels` stays empty, so the counts 2 and 0 differ, `m_channels` becomes
            // empty, A and B are disposed and the removed event fires.
            if (ports != null)
            {
                IEnumerable<IBrinoVexChannel> currentChannels;
                LinkedList<IBrinoVexChannel> currentInvalids;
                lock (BrinoVexUtils.TransportLock)
                {
                    // Only the references are taken under the lock; the lists are replaced rather
                    // than changed, and this method is serialized, so they can be iterated after
                    // the lock is released.
                    currentChannels = m_channels;
                    currentInvalids = m_invalidChannels;
                }

                foreach (string portName in ports)
                {
                    string error = string.Empty;
                    CyVersionStatus status = CyVersionStatus.No_API;
                    bool preExistingChannel = false;

                    // Add existing ports first so that preserver order.
                    foreach (IBrinoVexChannel c in currentChannels)
                    {
                        if (c.Name == portName)
                        {
                            newChannels.AddLast(c);
                            prevChannels.Remove(c);

                            preExistingChannel = true;
                        }
                    }

                    // Assume that if the port alread exists, then it is safe to use.
                    if (!preExistingChannel)
                    {
                        CyPPIOChannel channel = new CyPPIOChannel(this, portName);
                        // An already-acquired channel is neither acquired nor released here, so
                        // another holder's acquisition stays in place.
                        bool alreadyAcquired = channel.IsAcquired;

                        if (!alreadyAcquired)
                        {
                            err = channel.AcquireChannel();
                        }

                        if (err.IsOk)
                        {
                            // The version is read while the channel is held; the channel is
                            // released right after so the probe leaves the port free.
                            err = channel.GetPortVersion(out status, out error);

                            if (!alreadyAcquired)
                            {
                                channel.UnacquireChannel();
                            }

                            // Check for general API mismatches first.
                            if ((status & CyVersionStatus.Compatible) == 0)
                            {
                                if (BrinoVexUtils.UpdateChannelLists(channel, currentInvalids, newInvalidList, prevInvalid))
                                {
                                    ShowErrorMessage(channel.Name, error);
                                }
                                continue;
                            }
                        }
                        else
                        {
                            // This isn't really an error. Setting it to a warning
                            ShowStatusMessage(channel.Name, "Warning: " + err.Message);
                        }

                        // non-mismatch errors are warnings not errors. See \ref CyPPIOChannel.GetPortVersion
                        changed = true;
                        newChannels.AddLast(channel);
                        // `DisplayMask` bits make the version text visible even for a port that is
                        // compatible and kept.
                        if ((status & CyVersionStatus.DisplayMask) > 0)
                        {
                            ShowStatusMessage(channel.Name, error);
                        }
                    }
                }
            }

            bool channelsDiffer;
            lock (BrinoVexUtils.TransportLock)
            {
                // Always replaced, so an invalid port that has disappeared also drops out of the
                // invalid list.
                m_invalidChannels = newInvalidList;

                // True when any old channel was left unmatched, whether or not the list is
                // replaced below.
                channelsDiffer = prevChannels.Count > 0;
                // With no new channels and equal counts the old list object is kept. For example,
                // old [A,B] with ports [B,A] keeps [A,B].
                if (changed || m_channels.Count != newChannels.Count)
                {
                    m_channels = newChannels;                
                }
            }

            // Disposal happens after the swap and outside `TransportLock`, so readers of
            // `Channels` never see a disposed channel in the current list.
            foreach(CyPPIOChannel c in prevChannels)
            {
                c.Dispose();   
            }

            // Raised after the lock is released, so handlers that read `Channels` see the updated
            // list.
            if(changed)
            {
                CyBasic.RaiseEvent(m_addedEvt, this, null);
            }

            if (channelsDiffer)
            {
                CyBasic.RaiseEvent(m_removedEvt, this, null);
            }
        }

        private delegate void DispStatusMessage(string name, string message);

        private void ShowErrorMessage(string name, string message)
        {
            // Off the synchronizer's thread, the call re-posts itself asynchronously and returns
            // at once; the message is shown on the synchronizer's thread.
            if (m_synchronizer.InvokeRequired)
            {
                m_synchronizer.AsyncInvoke(new DispStatusMessage(ShowErrorMessage), name, message);
            }
            else
            {
                trn.UnsupportedChannelType(CyApp.GetCurrentApp().MessageManager, name, message);
            }
        }

        private void ShowStatusMessage(string name, string message)
        {
            if (m_synchronizer.InvokeRequired)
            {
                m_synchronizer.AsyncInvoke(new DispStatusMessage(ShowStatusMessage), name, message);
            }
            else
            {
                CyApp.GetCurrentApp().MessageManager.WriteLine(message);
            }
        }
    }
}
