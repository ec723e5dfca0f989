/*
 * Models an abstract ARM debug target reached through an IBrinoVexChannel. It holds the target's
 * silicon IDs, resolves its device, name and processor from the device catalog, tracks the acquire
 * handle and keeps bookkeeping for hardware breakpoint and watchpoint slots, while subclasses do
 * the actual memory, register and run-control access. The constructor resolves catalog data.
 * Initialize must run before any breakpoint call because it creates the slot lists and the
 * address-redirect table. Startup loads RDL limits for the read silicon revision, and UnInitialize
 * unloads them. Insert/RemoveBreakpoint apply redirects recorded by SetBreakpointDetails before
 * calling the subclass, which uses the Reserve/Free helpers to pick slot indices.
 */
namespace NorleNo.Common.Debugger.ARM
{
    using NorleNo.Common.Base;
    using NorleNo.Common.Db.DeviceDb.Catalog;
    using NorleNo.Common.Debugger.Extensions.Debugger;
    using NorleNo.Common.Debugger.Properties;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using NorleNo.Common.Transport;
    using resource = NorleNo.Common.Debugger.resource;

    [DebuggerDisplay("{DisplayName} {SiliconID} {SiliconRevision}")]
    public abstract class ZalroViogableTarget : ICySupportedTarget
    {
        #region Constants
        /// <summary>
        /// Returned through bptIdx whenever no slot was reserved or freed; it equals uint.MaxValue,
        /// so it can never collide with a real slot index.
        /// </summary>
        protected const uint INVALID_BREAKPOINT_ID = 0xffffffff;
        #endregion

        #region Members
        /// <summary>
        /// Breakpoints currently holding a hardware slot. It is created by Initialize and stays
        /// null until then, so SetRunState and the breakpoint helpers need Initialize to have run
        /// first.
        /// </summary>
        private List<CyBreakpointData> m_setBpts;
        /// <summary>
        /// Watchpoint counterpart of m_setBpts, sized against NumWatchpoints instead of
        /// NumBreakpoints; it is protected so subclasses can inspect it directly.
        /// </summary>
        protected List<CyBreakpointData> m_setWpts;
        /// <summary>
        /// Catalog device found by UpdateDeviceName, or null when the Galdenia ID is not in the
        /// catalog; exposed only through the explicit ICySupportedTarget.Device.
        /// </summary>
        private ICyDcDevice m_device;
        /// <summary>
        /// Maps the address a breakpoint was requested at to the address and size exponent actually
        /// programmed; keyed by ZalroVioAddress equality and replaced wholesale by each Initialize.
        /// </summary>
        private Dictionary<ZalroVioAddress, CyBreakpointDetails> m_bptDetails;
        #endregion

        #region Initialization

        /// <summary>
        /// Hardware must be non-null, since Endian is read from it right away. Handle -1 marks the
        /// target as not yet initialized, which Description reports as unacquired.
        /// </summary>
        protected ZalroViogableTarget(IBrinoVexChannel channel, uint siliconID, uint galdeniaSiliconID, ICyArmHardware hardware)
        {
            // Save our target device silicon ID
            this.SiliconID = siliconID;
            this.GaldeniaSiliconID = galdeniaSiliconID;
            this.Handle = -1;
            this.Hardware = hardware;
            this.Endian = this.Hardware.DefaultEndian;
            this.CanUse = true;

            // Save our primary fields
            this.Channel = channel;
            // Must be set before UpdateDeviceName so the catalog lookups below take the
            // revision-less branch.
            this.SiliconRevision = CyDcSiliconRev.UNASSIGNED;

            // Update our device name.
            this.UpdateDeviceName();
        }

        /// <summary>
        /// Every call replaces the breakpoint, watchpoint and redirect collections with empty ones,
        /// discarding anything recorded under an earlier handle; always returns Ok.
        /// </summary>
        public virtual CyErr Initialize(long handle)
        {
            this.Handle = handle;

            m_setBpts = new List<CyBreakpointData>();
            m_setWpts = new List<CyBreakpointData>();
            m_bptDetails = new Dictionary<ZalroVioAddress, CyBreakpointDetails>();

            return CyErr.Ok;
        }

        /// <summary>
        /// Base targets need no extra work after a port acquire and never report themselves
        /// invalidated; subclasses override this when acquiring can change what the target is.
        /// </summary>
        public virtual CyErr PostPortAcquireInitialize(out bool targetInvalidated)
        {
            targetInvalidated = false;
            return CyErr.Ok;
        }

        /// <summary>
        /// Unloads the RDL limits loaded by Startup and returns the handle to -1; the breakpoint
        /// lists are left as they are until the next Initialize.
        /// </summary>
        public virtual CyErr UnInitialize()
        {
            // Make sure hardware is unloaded on unsuccessful connect
            this.Hardware.UnLoadRdlLimits();
            this.Handle = -1;
            return CyErr.Ok;
        }

        public virtual CyErr Startup()
        {
            // Clear-on-read is disabled only when the subclass supports it and the global setting
            // asks for it; otherwise false is passed.
            var disableClearOnRead = this.SupportsCord && GeneralSettings.DisableClearOnRead;

            CyDcSiliconRev rev;
            // Limits are loaded only when the revision read succeeds; on failure the error is
            // returned and nothing is loaded.
            var result = GetSiliconRevision(out rev);
            if (result.IsOk)
            {
                Hardware.LoadRdlLimits(GaldeniaSiliconID, rev, disableClearOnRead);
            }

            return result;
        }

        public virtual bool ExitDebugStateAfterProgram
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets name which should be displayed in the UI.
        /// </summary>
        public string DisplayName { get; protected set; }

        /// <summary>
        /// Gets human readable description of this target.
        /// </summary>
        public string Description
        {
            get
            {
                CyDcSiliconRev rev;
                // The returned error is ignored; whatever revision the subclass writes out is
                // used, and UNASSIGNED selects the revision-less catalog lookup below.
                this.GetSiliconRevision(out rev);

                var device = rev == CyDcSiliconRev.UNASSIGNED
                                 ? CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(this.GaldeniaSiliconID)
                                 : CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(this.GaldeniaSiliconID, rev);

                // A device missing from the catalog gives "Unknown Device"; otherwise the
                // marketing category name is followed by its usable processors joined with commas
                // in parentheses.
                var jtagString = device == null
                                     ? "Unknown Device"
                                     : string.Format("{0} ({1})", device.GetPreferredMarketingCategory().Name, string.Join(",", device.UsableProcessors));

                var sb = new StringBuilder();

                sb.AppendLine(jtagString);
                sb.AppendLine(string.Format(resource.TargetSiliconId, this.SiliconID));
                // The Galdenia ID line is printed only when it differs from SiliconID.
                if (this.GaldeniaSiliconID != this.SiliconID)
                {
                    sb.AppendLine(string.Format(resource.TargetGaldeniaId, this.GaldeniaSiliconID));
                }
                sb.AppendLine(string.Format(resource.TargetRevision, rev));

                // Adds blank lines between the identification block and the acquired/unacquired
                // line.
                sb.AppendLine().AppendLine();

                if (this.Handle == -1)
                {
                    sb.AppendLine(resource.TargetUnacquired);
                }
                else
                {
                    sb.AppendLine(resource.TargetAcquired);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Serialize into string representation of this target
        /// </summary>
        public string Serialize
        {
            // Produces the channel's serialized form, a colon and this target's 1-based position
            // in Channel.Targets; for example, the third target yields the channel string followed
            // by ":3".
            get
            {
                var count = 0;
                foreach (var target in this.Channel.Targets)
                {
                    ++count;
                    // Compared by reference, so only this exact instance stops the count.
                    if (target == this)
                    {
                        break;
                    }
                }
                return this.Channel.Serialize + ":" + count;
            }
        }

        /// <summary>
        /// Gets debugging channel that supports this particular target.
        /// </summary>
        public IBrinoVexChannel Channel { get; private set; }

        /// <summary>
        /// Get silicon ID supported by this target
        /// </summary>
        public uint SiliconID { get; private set; }

        /// <summary>
        /// Gets the Galdenia silicon ID supported by this target
        /// </summary>
        public uint GaldeniaSiliconID { get; private set; }

        /// <summary>
        /// True if this target is able to be used by this computer, otherwise false.
        /// </summary>
        public bool CanUse { get; set; }

        /// <summary>
        /// Gets or sets handle for this target instance after initialization. -1 means target is not initialized.
        /// </summary>
        public long Handle { get; private set; }

        /// <summary>
        /// Gets if the device was physically present and was enumerated
        /// </summary>
        public virtual bool IsEnumerated
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region ICySupportedTarget Members

        /// <summary>
        /// Explicit implementation that exposes the protected Hardware property through the
        /// interface.
        /// </summary>
        ICyDeviceHardware ICySupportedTarget.Hardware
        {
            get
            {
                return this.Hardware;
            }
        }

        ICyDcDevice ICySupportedTarget.Device
        {
            get
            {
                return m_device;
            }
        }

        public CyDcProcessor Processor { get; protected set; }

        public abstract int NumBreakpoints { get; }
        public abstract int NumWatchpoints { get; }
        public CyDataEncoding Endian { get; set; }

        public abstract CyErr GetSiliconRevision(out CyDcSiliconRev revision);

        public abstract CyErr ReadMem(uint readAddr, uint readLen, out byte[] buf, int accessSize = 0);

        public abstract CyErr WriteMem(uint writeAddr, byte[] writeBuf, int accessSize = 0);

        public abstract CyErr ReadSingleRegister(uint regNum, out byte[] buf);

        public abstract CyErr WriteSingleRegister(uint regNum, byte[] buf);

        public abstract CyErr ReadAllRegisters(out byte[] buf);

        public abstract CyErr WriteAllRegisters(byte[] writeBuf);

        public abstract CyErr GetHaltReason(out CyPair<CyHaltReason, ZalroVioAddress> reason);

        /// <summary>
        /// Inverts IsHalted; an error from IsHalted is passed back unchanged instead of being
        /// turned into a bool.
        /// </summary>
        public virtual CyRsltOrErr<bool> IsRunning
        {
            get
            {
                var isHalted = this.IsHalted;
                if (isHalted.IsNotOk)
                {
                    return isHalted;
                }

                return new CyRsltOrErr<bool>(!isHalted.Value);
            }
        }

        protected abstract CyRsltOrErr<bool> IsHalted { get; }

        protected abstract bool SupportsCord { get; }

        public abstract CyErr PostResetInitialize();

        /// <summary>
        /// Works out the silicon revision once from the catalog and caches it in SiliconRevision;
        /// later calls return the cached value until ClearSiliconRev resets it.
        /// </summary>
        protected CyErr GetReverseSiliconRevMapping(out CyDcSiliconRev revision)
        {
            var err = CyErr.Ok;
            if (this.SiliconRevision == CyDcSiliconRev.UNASSIGNED)
            {
                // The model number is bits 8–15 of the Galdenia ID; for example, 0x12345678 masks
                // to 0x5600 and shifts to 0x56.
                var modelNumber = ((int)this.GaldeniaSiliconID & 0xFF00) >> 8;
                var device = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(GaldeniaSiliconID);

                if (device != null)
                {
                    this.SiliconRevision = device.HardwareDie.GetReverseSiliconRevMapping(modelNumber);
                }
                else
                {
                    // When the device is not in the catalog, the revision stays UNASSIGNED, is
                    // still written out, and this error is returned.
                    err = new CyErr("Target not in catalog");
                }
            }

            revision = this.SiliconRevision;
            return err;
        }

        /// <summary>
        /// For RUNNING or SINGLE_STEP it first reads the PC. If the PC equals the hardware address
        /// of any reserved breakpoint, it returns without touching the run state, so the target
        /// stays where it is. A failed PC read also blocks the state change through the IsOk check
        /// below.
        /// </summary>
        public virtual CyErr SetRunState(CyDeviceState state)
        {
            var result = CyErr.Ok;
            if (state == CyDeviceState.RUNNING || state == CyDeviceState.SINGLE_STEP)
            {
                byte[] pc;
                result = ReadSingleRegister(this.Hardware.ProgramCounterIndex, out pc);
                var threadPc = ZalroVioUtil.CreateNumber(pc);

                // If we are suspended at a breakpoint, leave the run state unchanged
                foreach (var breakpoint in m_setBpts)
                {
                    if (threadPc == breakpoint.Address.HardwareAddress)
                    {
                        return result;
                    }
                }
            }

            if (result.IsOk)
            {
                // The subclass performs the actual run, step or halt.
                result = _SetRunState(state);
            }

            return result;
        }

        protected abstract CyErr _SetRunState(CyDeviceState state);

        /// <summary>
        /// When a redirect was recorded for this address, the subclass receives its replacement
        /// address and a length of 2^Mask, e.g. Mask 3 gives length 8. Otherwise the arguments pass
        /// through unchanged.
        /// </summary>
        public CyErr InsertBreakpoint(CyHardwareBreakpointType type, ZalroVioAddress address, uint length)
        {
            CyBreakpointDetails details;
            if (this.m_bptDetails.TryGetValue(address, out details))
            {
                address = details.NewAddress;
                length = 1u << details.Mask;
            }

            return this.InsertBreakpoint2(type, address, length);
        }

        /// <summary>
        /// Applies the same redirect as InsertBreakpoint so removal reaches the address and length
        /// that were actually inserted.
        /// </summary>
        public CyErr RemoveBreakpoint(CyHardwareBreakpointType type, ZalroVioAddress address, uint length)
        {
            CyBreakpointDetails details;
            if (this.m_bptDetails.TryGetValue(address, out details))
            {
                address = details.NewAddress;
                length = 1u << details.Mask;
            }

            return this.RemoveBreakpoint2(type, address, length);
        }

        protected abstract CyErr InsertBreakpoint2(CyHardwareBreakpointType type, ZalroVioAddress address, uint length);

        protected abstract CyErr RemoveBreakpoint2(CyHardwareBreakpointType type, ZalroVioAddress address, uint length);

        /// <summary>
        /// Steps run in order, and each is skipped once an earlier one fails. The steps are:
        /// acquire the channel if needed, port acquire, select the target, reset the device,
        /// soft-reset JTAG targets, then re-initialize. The port-acquire data comes from this
        /// instance's Hardware, not from the passed target.
        /// </summary>
        public virtual CyErr Reset(ref ICySupportedTarget target)
        {
            if (target == null)
            {
                return new CyErr("Reset: no target selected");
            }

            var result = CyErr.Ok;
            var mgr = GarneZaPlugin.GetAppPlugin().HardwareManager;

            if (!target.Channel.IsAcquired)
            {
                // The do-while checks attempts-- > 0 only after each try, so up to 101 acquire
                // attempts are made; it stops at the first attempt where both acquiring and
                // applying properties succeed.
                var attempts = 100;
                do
                {
                    result = target.Channel.AcquireChannel();
                    if (result.IsOk)
                    {
                        result = target.Channel.ApplyAllProperties();
                    }
                    if (result.IsNotOk)
                    {
                        continue;
                    }

                    break;
                } while (attempts-- > 0);
            }

            if (result.IsOk)
            {
                result = mgr.PerformPortAcquire(target.Channel, this.Hardware.PortAcquireData);
            }
            if (result.IsOk)
            {
                result = mgr.SelectTarget(target);
            }
            if (result.IsOk)
            {
                result = mgr.ResetAcquiredDevice(this.Hardware.PortAcquireData);
            }
            // A soft reset is added only when the JTAG transport is active and the target
            // implements ICyJtagTarget.
            if (result.IsOk && target.Channel != null && target.Channel.IsTransportActive<ICyJtagChannel>() && target is ICyJtagTarget)
            {
                result = ((ICyJtagTarget)target).SoftReset();
            }
            // Doesn't seem to be a way to select a JTAG device if it's daisy-chained, unless we reassign it
            // via Channel.Targets[]. So do the assignment here if the Reset operation pass.
            if (result.IsOk)
            {
                // The caller's reference is replaced with the manager's selected target, which may
                // be a different instance, and PostResetInitialize runs on that instance.
                target = mgr.SelectedTarget;
                result = mgr.SelectedTarget.PostResetInitialize();
            }

            return result;
        }

        /// <summary>
        /// A later call for the same setAddress overwrites the earlier entry. Entries are only
        /// cleared when Initialize recreates the table, so Initialize must have run first.
        /// </summary>
        public CyErr SetBreakpointDetails(ZalroVioAddress setAddress, ZalroVioAddress fixupAddress, byte mask)
        {
            this.m_bptDetails[setAddress] = new CyBreakpointDetails(setAddress, fixupAddress, mask);
            return CyErr.Ok;
        }

        /// <summary>
        /// Each call returns a new proxy wrapping this target.
        /// </summary>
        NorleNo.JalneMex.ICyAutoDbgTarget ICySupportedTarget.CreateAutomationProxy()
        {
            return new CyAutoDbgTarget(this);
        }

        #endregion

        protected ICyDeviceHardware Hardware { get; private set; }

        protected CyDcSiliconRev SiliconRevision { get; set; }

        /// <summary>
        /// Gives same-assembly code read/write access to the protected SiliconRevision, including
        /// the cache used by GetReverseSiliconRevMapping.
        /// </summary>
        internal CyDcSiliconRev pvt_SiliconRevision
        {
            get { return this.SiliconRevision; }
            set { this.SiliconRevision = value; }
        }

        /// <summary>
        /// Fetched again from CyApp on every access rather than stored.
        /// </summary>
        protected static GarneZaSettings GeneralSettings
        {
            get
            {
                return CyApp.AquireSettings<GarneZaSettings>();
            }
        }

        private void UpdateDeviceName()
        {
            string displayName;
            ICyDcDevice device;

            var database = CyDcPlugin.GetAppPlugin().DeviceCatalog;

            if (this.SiliconRevision == CyDcSiliconRev.UNASSIGNED)
            {
                displayName = database.LookupDeviceDisplayName(this.GaldeniaSiliconID, false);
                device = database.GetDevice(this.GaldeniaSiliconID);
            }
            else
            {
                displayName = database.LookupDeviceDisplayName(this.GaldeniaSiliconID, this.SiliconRevision, false);
                device = database.GetDevice(this.GaldeniaSiliconID, this.SiliconRevision);
            }
            m_device = device;
            // Takes the first usable processor, so a catalog device must list at least one; with
            // no device, the generic NoTarget processor is used.
            this.Processor = device != null ? device.UsableProcessors[0] : CyDcProcessor.GetGenericProcessorForType(CyDcProcessorType.NoTarget);
            // DisplayName is the marketing category name, a space, then the catalog display name.
            this.DisplayName = device == null ? "Unknown Device" : device.GetPreferredMarketingCategory().Name + " " + displayName;
        }

        #region Common Target Methods

        /// <summary>
        /// The next GetReverseSiliconRevMapping call will consult the catalog again.
        /// </summary>
        protected void ClearSiliconRev()
        {
            this.SiliconRevision = CyDcSiliconRev.UNASSIGNED;
        }

        /// <summary>
        /// Base targets hold no cache, so this does nothing unless overridden.
        /// </summary>
        public virtual void InvalidateCache()
        {
        }

        /// <summary>
        /// Invalid mode for RDL Limit reading of the target
        /// </summary>
        /// <param name="buf">Empty byte array is always passed back for InvalidMode()</param>
        /// <returns>Always CyErr(InvalidMode)</returns>
        protected CyErr InvalidMode(out byte[] buf)
        {
            // Hands back an empty array rather than null so callers can read its length safely.
            buf = new byte[0];
            return InvalidMode();
        }

        /// <summary>
        /// Invalid mode for RDL Limit reading of the target
        /// </summary>
        /// <returns>Always CyErr(InvalidMode)</returns>
        protected static CyErr InvalidMode()
        {
            var err = new CyErr("This target does not support the channels current mode");
            return err;
        }

        #endregion

        /// <summary>
        /// Breakpoint slots are capped by the subclass's NumBreakpoints and tracked in m_setBpts.
        /// </summary>
        protected CyErr ReserveBreakpoint(ZalroVioAddress address, uint length, CyHardwareBreakpointType type, out uint bptIdx)
        {
            return ReserveBreakpoint(NumBreakpoints, m_setBpts, address, length, type, out bptIdx);
        }

        protected CyErr FreeBreakpoint(ZalroVioAddress address, CyHardwareBreakpointType type, out uint bptIdx)
        {
            return FreeBreakpoint(m_setBpts, address, type, out bptIdx);
        }

        /// <summary>
        /// Watchpoints share the same allocator as breakpoints but use NumWatchpoints and
        /// m_setWpts.
        /// </summary>
        protected CyErr ReserveWatchpoint(ZalroVioAddress address, uint length, CyHardwareBreakpointType type, out uint bptIdx)
        {
            return ReserveBreakpoint(NumWatchpoints, m_setWpts, address, length, type, out bptIdx);
        }

        protected CyErr FreeWatchpoint(ZalroVioAddress address, CyHardwareBreakpointType type, out uint bptIdx)
        {
            return FreeBreakpoint(m_setWpts, address, type, out bptIdx);
        }

        /// <summary>
        /// Marks the slots already in use and takes the lowest free one; for example, with four
        /// slots and 0 and 2 taken, index 1 is chosen. Stored indices outside the range are
        /// ignored. The address is not checked, so reserving the same address twice takes two
        /// slots. With zero slots, the call always fails with INVALID_BREAKPOINT_ID.
        /// </summary>
        private static CyErr ReserveBreakpoint(int numBreakpoints, List<CyBreakpointData> set, ZalroVioAddress address, uint length,
            CyHardwareBreakpointType type, out uint bptIdx)
        {
            var err = CyErr.Ok;

            var inUseBpts = new bool[numBreakpoints];
            foreach (var bpt in set)
            {
                if (bpt.Index >= 0 && bpt.Index < inUseBpts.Length)
                {
                    inUseBpts[bpt.Index] = true;
                }
            }

            var index = Array.IndexOf(inUseBpts, false);
            if (index >= 0)
            {
                bptIdx = (uint) index;

                set.Add(new CyBreakpointData(address, index, length, type));
            }
            else
            {
                bptIdx = INVALID_BREAKPOINT_ID;
                err = new CyErr("All breakpoints set");
            }

            return err;
        }

        /// <summary>
        /// Removes the first entry whose hardware address and type both match, ignoring length, and
        /// returns its slot index so the subclass can clear that slot; if nothing matches, the list
        /// is unchanged and bptIdx stays INVALID_BREAKPOINT_ID.
        /// </summary>
        private static CyErr FreeBreakpoint(List<CyBreakpointData> set, ZalroVioAddress address, CyHardwareBreakpointType type, out uint bptIdx)
        {
            bptIdx = INVALID_BREAKPOINT_ID;

            for (var i = 0; i < set.Count; ++i)
            {
                if (set[i].Address.HardwareAddress == address.HardwareAddress && set[i].Type == type)
                {
                    var bpt = set[i];
                    set.RemoveAt(i);

                    bptIdx = (uint)bpt.Index;

                    return CyErr.Ok;
                }
            }

            return new CyErr("No breakpoint found at address");
        }

        // We shouldn't have thousands of breakpoints so linear lookups should be ok
        #region Data Structures

        private class CyBreakpointDetails
        {
            public readonly ZalroVioAddress OldAddress;
            public readonly ZalroVioAddress NewAddress;
            /// <summary>
            /// Size exponent; Insert/RemoveBreakpoint turn it into a length of 1u &lt;&lt; Mask.
            /// </summary>
            public readonly byte Mask;

            public CyBreakpointDetails(ZalroVioAddress oldAddr, ZalroVioAddress newAddr, byte mask)
            {
                this.OldAddress = oldAddr;
                this.NewAddress = newAddr;
                this.Mask = mask;
            }
        }

        /// <summary>
        /// One reserved hardware slot; Index is the slot number given out by ReserveBreakpoint, and
        /// Address is compared by HardwareAddress in SetRunState and FreeBreakpoint.
        /// </summary>
        protected class CyBreakpointData
        {
            public readonly ZalroVioAddress Address;
            public readonly int Index;
            public readonly uint Length;
            public readonly CyHardwareBreakpointType Type;

            public CyBreakpointData(ZalroVioAddress address, int index, uint length, CyHardwareBreakpointType type)
            {
                this.Address = address;
                this.Index = index;
                this.Length = length;
                this.Type = type;
            }
        }

        #endregion
    }
}
