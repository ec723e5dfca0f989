using System;
using System.Collections.Generic;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger
{
    public class ZalroVioHardwareMgr : IDisposable
    {
        /// <summary>Automation wrapper over this manager.</summary>
        public NorleNo.JalneMex.ICyAutoDbgTargetMgr CreateAutomationProxy()
        {
            return new CyAutoDbgTargetMgr(NorleNo.Framework.WellaTo.MainFramework, this);
        }

        #region Fields

        private readonly Object m_eventLock;

        private event EventHandler<CyTargetChangedEventArgs> m_targetChanged;

        private ICySupportedTarget m_selectedTarget;

        #endregion

        public ZalroVioHardwareMgr(Object backendLock)
        {
            m_eventLock = backendLock;
            m_selectedTarget = null;

            TransportMgr.HardwareChanged += TransportMgr_HardwareChanged;
            // Starts as the generic processor for UNKNOWN, so LastSelectedProcessor has a value
            // before any selection.
            LastSelectedProcessor = CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.NoTarget);
        }

        #region Properties

        private BrinoVexMgr TransportMgr => BrinoVexPlugin.GetAppPlugin().TransportManager;

        /// <summary>
        /// returns enumeration of IChannelMgrs
        /// </summary>
        public IEnumerable<ICyChannelMgr> ChannelManagers => TransportMgr.ChannelManagers;

        /// <summary>
        /// Type of device selected in Design
        /// </summary>
        public ICyDcDevice SelectedDevice => GarneZaPlugin.GetAppPlugin().ProjectData.SelectedDevice;

        /// <summary>
        /// Target currently selected within the debugger.
        /// </summary>
        /// <remarks>
        /// select/unselect may cause target changed event
        /// </remarks>
        public ICySupportedTarget SelectedTarget
        {
            // This getter has side effects. It re-checks the cached selection against the targets
            // enumerated now and returns the same instance if it is still listed. Otherwise it
            // unacquires the stale target and clears it. If a target with the same SiliconID was
            // seen, it then selects that target. A failed reselection leaves the result null.
            get
            {
                ICySupportedTarget selTarg = null;
                if (m_selectedTarget != null)
                {
                    foreach (var mgr in ChannelManagers)
                    {
                        foreach (var channel in mgr.Channels)
                        {
                            foreach (var target in channel.Targets)
                            {
                                if (m_selectedTarget == target)
                                {
                                    return m_selectedTarget;
                                }
                                if (m_selectedTarget.SiliconID == target.SiliconID)
                                {
                                    // Among several SiliconID matches the last one enumerated
                                    // wins. A later match that is not ICySupportedTarget sets
                                    // selTarg back to null.
                                    selTarg = target as ICySupportedTarget;
                                }
                            }
                        }
                    }
                    m_selectedTarget.Channel.Unacquire(m_selectedTarget);
                    // The field is cleared before SelectTarget is called. The ReleaseTarget inside
                    // SelectTarget then finds no selection and does not unacquire a second time.
                    m_selectedTarget = null;
                    if (selTarg != null)
                    {
                        // make the new selection
                        SelectTarget(selTarg);
                    }
                }
                return m_selectedTarget;
            }
            private set
            {
                // The args are built before assignment so they carry both the new and the old
                // target. Assigning the current reference again raises nothing.
                CyTargetChangedEventArgs args = new CyTargetChangedEventArgs(value, m_selectedTarget);
                if (m_selectedTarget != value)
                {
                    m_selectedTarget = value;
                    // LastSelectedTarget and LastSelectedProcessor change only for a non-null
                    // value, so deselecting keeps the previous values.
                    if (m_selectedTarget != null)
                    {
                        string serialize = m_selectedTarget.Serialize;
                        // Keeps Serialize up to and including the last '-'. For example,
                        // "abc-12-3" becomes "abc-12-". Without a '-', the whole string is kept.
                        int index = serialize.LastIndexOf("-", StringComparison.Ordinal);
                        if (-1 != index)
                        {
                            serialize = serialize.Substring(0, index + 1);
                        }

                        LastSelectedTarget = serialize;
                        LastSelectedProcessor = m_selectedTarget.Processor;
                    }
                    DoTargetChanged(args);
                }
            }
        }

        /// <summary>
        /// The last selected target which was not unselected by the user
        /// </summary>
        public string LastSelectedTarget { get; private set; }

        /// <summary>
        /// The last selected processor
        /// </summary>
        public CyDcProcessor LastSelectedProcessor { get; private set; }

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when hardware is changed/updated
        /// </summary>
        public event EventHandler HardwareChanged
        {
            // Handlers are attached to the transport manager itself, so they stay attached after
            // this instance is disposed.
            add { BrinoVexPlugin.GetAppPlugin().TransportManager.HardwareChanged += value; }
            remove { BrinoVexPlugin.GetAppPlugin().TransportManager.HardwareChanged -= value; }
        }

        /// <summary>
        /// Occurs when target has been changed.
        /// </summary>
        public event EventHandler<CyTargetChangedEventArgs> TargetChanged
        {
            add
            {
                // Subscriptions lock on the object passed to the constructor, so they are
                // serialized with other users of that object.
                lock (m_eventLock)
                {
                    m_targetChanged += value;
                }
            }
            remove
            {
                lock (m_eventLock)
                {
                    m_targetChanged -= value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// adds a channel manager of specific HW type
        /// </summary>
        /// <param name="hw">channel mgr</param>
        public void AddHardware(ICyChannelMgr hw)
        {
            TransportMgr.AddChannelMgr(hw);
        }

        /// <summary>
        /// removes a channel manager of specific HW type
        /// </summary>
        /// <param name="hw">channel mgr</param>
        public void RemoveHardware(ICyChannelMgr hw)
        {
            TransportMgr.RemoveChannelMgr(hw);
        }

        /// <summary>
        /// registers an auxiliary target provider.
        /// </summary>
        /// <param name="provider">provider</param>
        public void RegisterTargetProvider(ICyTargetProvider provider)
        {
            TransportMgr.RegisterTargetProvider(provider);
        }

        /// <summary>
        /// Unregisters an auxiliary target provider.
        /// </summary>
        /// <param name="provider">provider to unregister</param>
        public void UnRegisterTargetProvider(ICyTargetProvider provider)
        {
            TransportMgr.UnRegisterTargetProvider(provider);
        }

        /// <summary>
        /// Returns NONE when device is null or target is not ICySupportedTarget. Otherwise the
        /// device's resource compatibility check decides the result.
        /// </summary>
        public static CyIdMatchType IdMatch(ICyDcDevice device, IBrinoVexTarget target)
        {
            ICySupportedTarget sTarg = target as ICySupportedTarget;
            if ((sTarg != null) && (device != null))
            {
                return device.CheckResourceCompatability(sTarg.Device);
            }

            return CyIdMatchType.NoMatch;
        }

        /// <summary>
        /// The only possible results are ID_MATCH and NONE. ID_MATCH requires the target's
        /// processor to be among the device's usable processors.
        /// </summary>
        public static CyIdMatchType CpuMatch(ICyDcDevice device, IBrinoVexTarget target)
        {
            ICySupportedTarget sTarg = target as ICySupportedTarget;
            return ((device != null) && (sTarg != null) && device.UsableProcessors.Contains(sTarg.Processor))
                       ? CyIdMatchType.ExactMatch
                       : CyIdMatchType.NoMatch;
        }

        /// <summary>
        /// query will target id match the silicon id and silicon revision
        /// of a specific device?
        /// </summary>
        /// <param name="revision">silicon revision</param>
        /// <param name="cySiliconId">silicon id</param>
        /// <param name="postResetTarget">target context</param>
        /// <returns>id match type</returns>
        private static CyIdMatchType IdMatch(
            CyDcSiliconRev revision,
            uint cySiliconId,
            IBrinoVexTarget postResetTarget)
        {
            CyIdMatchType result = CyIdMatchType.NoMatch;

            // Returns NONE when the catalog has no device for this silicon ID and revision.
            ICyDcDevice dcDevice = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(cySiliconId, revision);
            if (dcDevice != null)
            {
                result = IdMatch(dcDevice, postResetTarget);
            }

            return result;
        }

        /// <summary>
        /// select a target for "active" debugging
        /// </summary>
        /// <param name="target">target to select; null to de-select a target</param>
        public CyErr SelectTarget(ICySupportedTarget target)
        {
            CyErr backEnd;

            // The current selection is always released first; passing null only deselects. If the
            // release fails, its error is returned and no new target is acquired.
            var selectedTarget = ReleaseTarget();
            if ((selectedTarget.IsOk) && (target != null))
            {
                // Acquire comes before Startup. SelectedTarget is set only after both succeed, so
                // a failed startup leaves nothing selected.
                if ((selectedTarget = target.Channel.Acquire(target)).IsOk)
                {
                    if ((selectedTarget = target.Startup()).IsOk)
                    {
                        SelectedTarget = target;
                        return selectedTarget;
                    }
                    target.Channel.Unacquire(target);
                }
                backEnd = selectedTarget;
                selectedTarget = new CyErr(String.Format(zalroviomsg.hardwaremgr_unable_acquire, target.DisplayName, backEnd.Message));
            }
            return selectedTarget;
        }

        /// <summary>
        /// Release the currently selected target
        /// </summary>
        /// <returns>issue a return if the release worked</returns>
        public CyErr ReleaseTarget()
        {
            // Returns Ok when nothing is selected. Each read of SelectedTarget goes through the
            // getter's revalidation. If unacquire fails, the selection stays and an error naming
            // the target is returned.
            CyErr result = CyErr.Ok;

            if (SelectedTarget != null)
            {
                if (SelectedTarget.Channel.Unacquire(SelectedTarget).IsOk)
                {
                    SelectedTarget = null;
                }
                else
                {
                    result = new CyErr(String.Format(zalroviomsg.hardwaremgr_unable_release,
                                                      SelectedTarget.DisplayName));
                }
            }
            return result;
        }


        /// <summary>
        /// tries to acquire the channels and enumerate associated devices
        /// </summary>
        /// <param name="detailedSearch">do a b=more detailed search</param>
        /// <param name="changed">returns true if something changed during probe</param>
        public void EnumerateAllChannels(bool detailedSearch, out bool changed)
        {
            // changed becomes true when any enumerate reports a change, when the retry enumerate
            // fails, or when a channel's target count differs from its starting count.
            changed = false;
            foreach (var channelMgr in ChannelManagers)
            {
                foreach (var channel in channelMgr.Channels)
                {
                    var startTargets = channel.NumberOfTargets;
                    bool isAcquired;
                    if (channel.IsAcquired)
                    {
                        isAcquired = true; // it was fine to acquire it            
                    }
                    else
                    {
                        // A channel that was not already acquired gets all of its properties
                        // applied before it is enumerated. A channel that cannot be acquired is
                        // only checked for a change in target count.
                        isAcquired = channel.AcquireChannel().IsOk;
                        if (isAcquired)
                        {
                            channel.ApplyAllProperties();
                        }
                    }

                    if (isAcquired)
                    {
                        var e = channel.EnumerateDevices(detailedSearch, out var nc);
                        changed |= nc;
                        
                        // if we have a failed enumerate, let's try and re-config gpio
                        var configureGpio = e.IsNotOk; 
                        if (!configureGpio)
                        {
                            
                            // Any unsupported target starts the port-acquire retry. On an active
                            // JTAG transport, an unknown target with silicon ID 0xffffffff starts
                            // it too.
                            var cypreTargets = channel.IsTransportActive<ICyJtagChannel>();
                            foreach (var targ in channel.Targets)
                            {
                                if (targ is NorleNo.Common.Transport.CyUnsupportedTarget || (cypreTargets && (targ is NorleNo.Common.Transport.CyUnknownTarget) &&
                                      (targ.SiliconID == 0xffffffff)))
                                {
                                    configureGpio = true;
                                    break;
                                }
                            }
                        }

                        if (configureGpio)
                        {
                            // let's try the port acquit
                            var debugger = GarneZaPlugin.GetAppPlugin();
                            var portAcquireData = debugger.ActiveDebugger.Backend.DeviceHardware.PortAcquireData;
                            channel.PortAcquire(portAcquireData);
                            // The retry enumerate is never detailed, whatever detailedSearch was.
                            e = channel.EnumerateDevices(false, out nc); // don't do detailed search here.
                            changed |= nc;
                            changed |= e.IsNotOk;
                        }
                    }
                    changed |= !(channel.NumberOfTargets == startTargets);
                }
            }
        }

        /// <summary>
        /// performs a GPIO acquire
        /// </summary>
        /// <param name="channel">channel setup mgr channel</param>
        public CyErr PerformPortAcquire(IBrinoVexChannel channel, CyPortAcquireData portAcquireData)
        {
            CyErr errorStatus = CyErr.Ok;
            
            //if in the middle of debugging, be conservative: release the target before performing port acquire
            if (errorStatus.IsOk && SelectedTarget != null && SelectedTarget.Channel == channel)
            {
                errorStatus = ReleaseTarget();
            }
            if (errorStatus.IsOk)
            {
                errorStatus = channel.PortAcquire(portAcquireData);
            }
            if (errorStatus.IsOk)
            {
                // Re-enumeration with post-acquire initialization runs only after a successful
                // port acquire.
                PostResetEnumerate(channel);
            }
            return errorStatus;
        }

        /// <summary>
        /// send parameters to a target at all target start up,
        /// currently only needed for JTAG munging
        /// </summary>
        private CyErr SetJtagParameters(ICyJtagChannel channel)
        {
            // Requires the selected target to be a JTAG target whose index is not -1.
            CyErr errorStatus = CyErr.Ok;
            ICyJtagTarget jtagTarget = SelectedTarget as ICyJtagTarget;
            if (jtagTarget == null)
            {
                return new CyErr("SetJtagParameters: not a JTAG target");
            }
            if (jtagTarget.Index == -1)
            {
                return new CyErr("JTAG target does not have valid index");
            }
            // The index is narrowed to byte, so only its low 8 bits are sent; for example, 257
            // becomes 1.
            channel.SetJtagParameters((byte)jtagTarget.Index);
            return errorStatus;
        }

        /// <summary>
        /// requests a channel to reset the device, then it reacquires the existing signal if possible
        /// </summary>
        public CyErr ResetAcquiredDevice(CyPortAcquireData portAcquireData)
        {
            CyErr errorStatus = CyErr.Ok;
            CyDcSiliconRev siliconRev;
            // Reads the field directly, so the getter's revalidation and reselection do not run
            // here.
            ICySupportedTarget target = m_selectedTarget;
            if (target != null)
            {
               
                bool targetMatchFound = false;
                // The silicon revision is read before the reset because the target is matched
                // against it afterwards.
                errorStatus = target.GetSiliconRevision(out siliconRev);
                if (errorStatus.IsNotOk)
                {
                    return errorStatus;
                }
                IBrinoVexChannel channel = target.Channel;

                if (channel.IsTransportActive<ICyJtagChannel>())
                {
                    errorStatus = SetJtagParameters((ICyJtagChannel)channel);
                }

                // Records the old target's position in the channel's list before releasing it. A
                // value of -1 means it was not found, and any position may then match after the
                // reset.
                int index = 0;
                int selectedIndex = -1;
                foreach (IBrinoVexTarget element in channel.Targets)
                {
                    if (element == target)
                    {
                        selectedIndex = index;
                        break; // while index still has selected target index
                    }
                    index++;
                }
                // The old selection is released here. PerformPortAcquire then sees no selected
                // target and skips its own release.
                ReleaseTarget();

                // Makes up to 10 port-acquire attempts. An attempt succeeds only when the target
                // at the recorded position is supported, matches the old silicon ID and revision
                // in the catalog, has the same processor, and selects cleanly. A failed port
                // acquire still uses up an attempt.
                for (int i = 0; i < 10 && !targetMatchFound; i++)
                {
                    int index2 = 0;
                    errorStatus = PerformPortAcquire(channel, portAcquireData); // fire it! if not done already.
                    if (errorStatus.IsOk)
                    {
                        foreach (IBrinoVexTarget element in channel.Targets)
                        {
                            if ((selectedIndex == -1) || (index2 == selectedIndex))
                            {
                                if ((element is ICySupportedTarget) &&
                                    (IdMatch(siliconRev, target.GaldeniaSiliconID, element) != CyIdMatchType.NoMatch) &&
                                    (target.Processor == ((ICySupportedTarget)element).Processor))
                                {
                                    targetMatchFound = SelectTarget((ICySupportedTarget)element).IsOk;
                                    // Only the first qualifying element is tried in each attempt.
                                    // If its selection fails, the next attempt starts.
                                    break;
                                }
                            }
                            index2++;
                        }
                    }
                }
                if (!targetMatchFound)
                {
                    errorStatus = new CyErr("failed to reacquire the device");
                }
            }

            else
            {
                errorStatus = new CyErr("No target selected");
            }

            return errorStatus;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// do post reset enumerate includes JTAG munging
        /// </summary>
        /// <param name="channel">channel to enumerate</param>
        protected void PostResetEnumerate(IBrinoVexChannel channel)
        {
            // Runs a detailed enumerate, then lets each supported target initialize after port
            // acquire. If any target reports retargeting, a second, non-detailed enumerate
            // refreshes the list.
            bool dummy;
            channel.EnumerateDevices(true, out dummy);
            bool targeting = false;
            foreach (IBrinoVexTarget targ in channel.Targets)
            {
                if (targ is ICySupportedTarget)
                {
                    ICySupportedTarget supported = (ICySupportedTarget)targ;
                    bool wasRetargeted;
                    supported.PostPortAcquireInitialize(out wasRetargeted);
                    targeting |= wasRetargeted;
                }
            }
            if (targeting)
            {
                channel.EnumerateDevices(false, out dummy);
            }
        }

        private void DoTargetChanged(CyTargetChangedEventArgs args)
        {
            CyBasic.RaiseEvent<CyTargetChangedEventArgs>(m_targetChanged, this, args);
        }

        /// <summary>
        /// Releases the selection when that exact instance is no longer enumerated. Each comparison
        /// runs the SelectedTarget getter. With nothing selected, ReleaseTarget does nothing.
        /// </summary>
        private void TransportMgr_HardwareChanged(object sender, EventArgs e)
        {
            bool targetOk = false;
            foreach (var mgr in TransportMgr.ChannelManagers)
            {
                foreach (var channel in mgr.Channels)
                {
                    foreach (var target in channel.Targets)
                    {
                        if (target == SelectedTarget)
                        {
                            targetOk = true;
                        }
                    }
                }
            }

            if (!targetOk)
            {
                ReleaseTarget();
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing,
        /// or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="wasUser">true when explicitly called by the user,
        /// so we know that there's safe to touch managed objects</param>
        protected virtual void Dispose(bool wasUser)
        {
            // Only the explicit Dispose path releases the target and unsubscribes. During
            // finalization, other managed objects may already be finalized.
            if (wasUser)
            {
                ReleaseTarget();
                TransportMgr.HardwareChanged -= TransportMgr_HardwareChanged;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ZalroVioHardwareMgr"/> class.
        /// </summary>
        ~ZalroVioHardwareMgr()
        {
            Dispose(false);
        }

        #endregion
    }
}
