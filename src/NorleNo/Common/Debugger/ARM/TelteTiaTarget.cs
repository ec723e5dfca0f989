/*
 * Tracks and drives one ARM debug target: its identity strings, its run, halt and step state, and
 * its breakpoint slots, while concrete targets supply memory and register access. Initialize must
 * run before any breakpoint call, since it builds the free-slot pools and the address fixup map.
 * Breakpoints take hardware comparator slots from a free list until it is empty; further ones are
 * kept as software entries. When software entries exist, Run starts a background thread that
 * single-steps and compares the PC against the set list. m_bptLock guards the breakpoint list
 * shared with that thread, and m_stepThreadLock guards its stop flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.Transport;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger.ARM
{
    [DebuggerDisplay("{DisplayName} {SiliconID} {SiliconRevision}")]
    public abstract class TelteTiaTarget : ICySupportedTarget
    {
		#region Debug class
		/// <summary>
		/// Redirects a breakpoint request: the requested address maps to NewAddress, and Mask is
		/// the power-of-two exponent of the length to use, so mask 2 gives a 4-byte range.
		/// </summary>
		public class CyBreakpointDetails
        {
			public readonly ZalroVioAddress OldAddress;
            public readonly ZalroVioAddress NewAddress;
            public readonly byte Mask;

			public CyBreakpointDetails(ZalroVioAddress oldAddr, ZalroVioAddress newAddr, byte mask)
            {
                this.OldAddress = oldAddr;
                this.NewAddress = newAddr;
                this.Mask = mask;
            }
        }
		#endregion

		#region Storage classes
		/// <summary>
		/// One entry in a set list: Index is the hardware slot number, or SW_BPT_IDX (-1) when no
		/// comparator was free and the breakpoint is handled by stepping.
		/// </summary>
		public class CyBreakpointData
        {
            public readonly ZalroVioAddress Address;
            public readonly int            Index;
            public readonly uint           Length;
            public readonly CyHardwareBreakpointType Type;

            public CyBreakpointData(ZalroVioAddress address, int index, uint length, CyHardwareBreakpointType type)
            {
                Address = address;
                Index   = index;
                Length  = length;
                Type    = type;
            }
        }

		#endregion

		#region Members
        private const int SW_BPT_IDX = -1;
        /// <summary>
        /// Equals uint.MaxValue and is returned as the register address of a software breakpoint,
        /// so callers can tell it from a real comparator address.
        /// </summary>
        protected const uint SW_BPT_ID = unchecked((uint) -1);

        /// <summary>
        /// Locked by m_bptLock because the step thread reads it through IsBreakpointOnAddress while
        /// the debugger thread adds and removes entries.
        /// </summary>
        private List<CyBreakpointData>  m_setBpts;
        protected List<CyBreakpointData> m_setWpts;
        /// <summary>
        /// Free hardware slot numbers; a slot number sits either here or as the Index of one set
        /// entry.
        /// </summary>
        private List<int>               m_freeBpts;
        private List<int>               m_freeWpts;

        /// <summary>
        /// Stop flag for the step thread, guarded by m_stepThreadLock; cleared to ask the loop to
        /// end and again by the thread itself when it exits.
        /// </summary>
        private bool m_stepThreadActive;
        private object m_bptLock = new object();
		private readonly object m_stepThreadLock = new object();
        private Thread m_stepThread;

        private ICyDcDevice m_device = null;
        /// <summary>
        /// Keyed by the address the debugger asks for; InsertBreakpoint and RemoveBreakpoint
        /// consult it so both resolve the same fixed-up address and length.
        /// </summary>
        private Dictionary<ZalroVioAddress, CyBreakpointDetails> m_bptDetails = null;
		#endregion

		#region Abstract functions

		public abstract CyErr GetSiliconRevision(out CyDcSiliconRev revision);

        public abstract CyErr ReadMem(uint addr, uint len, out byte[] buf);
        public abstract CyErr WriteMem(uint addr, byte[] buf);

        public abstract CyErr ReadSingleRegister(uint regNum, out byte[] buf);
        public abstract CyErr WriteSingleRegister(uint regNum, byte[] buf);
        public abstract CyErr ReadAllRegisters(out byte[] buf);
        public abstract CyErr WriteAllRegisters(byte[] writeBuf);

        public abstract CyErr GetHaltReason(out CyPair<CyHaltReason, ZalroVioAddress> reason);

        protected abstract bool SupportsCord
        {
            get;
        }

		protected abstract bool IsValidDebugEnable(byte[] data);
		public abstract CyErr PostResetInitialize();

        protected abstract CyErr InsertBreakpoint2(CyHardwareBreakpointType type, ZalroVioAddress address, uint length);
        protected abstract CyErr RemoveBreakpoint2(CyHardwareBreakpointType type, ZalroVioAddress address, uint length);
		#endregion

		#region Constructor
		/// <summary>
		/// Handle -1 marks the target as not acquired; the device name is looked up at once with
		/// the revision still UNKNOWN.
		/// </summary>
		protected TelteTiaTarget(IBrinoVexChannel channel, uint siliconID, uint galdeniaSiliconID, ICyArmHardware hardware)
        {
			SiliconID = siliconID;
			GaldeniaSiliconID = galdeniaSiliconID;
			Handle = -1L;
            Hardware = hardware;
            Endian = Hardware.DefaultEndian;
            CanUse = true;
            Channel = channel;
            SiliconRevision = CyDcSiliconRev.UNKNOWN;
            UpdateDeviceName();
        }
		#endregion

		#region IZalroVioTarget

		public string DisplayName
        {
            get; protected set;
        }

        /// <summary>
        /// The catalog lookup uses the revision only when it is known. The Galdenia ID line is added
        /// only when it differs from SiliconID.
        /// </summary>
        public string Description
        {
            get
            {
				CyDcSiliconRev siliconRev;
				GetSiliconRevision(out siliconRev);

                ICyDcDevice devRow = siliconRev != CyDcSiliconRev.UNKNOWN ?
                        CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(GaldeniaSiliconID, siliconRev) :
                        CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(GaldeniaSiliconID);
                String name = devRow == null ? "Unknown Device" :
                        String.Format("{0} ({1})", devRow.PrimaryContainer.DisplayName,
                                      CyDcUtils.GetProcessorName(devRow.HardwareDie.HardwareArchitecture.ProcessorType));
                StringBuilder tip = new StringBuilder();
                tip.AppendLine(name);
				tip.AppendLine(String.Format(resource.TargetSiliconId, SiliconID));
				if (GaldeniaSiliconID != SiliconID)
                {
					tip.AppendLine(String.Format(resource.TargetGaldeniaId, GaldeniaSiliconID));
				}
                tip.AppendLine(String.Format(resource.TargetRevision, siliconRev.ToString()));
                tip.AppendLine().AppendLine();
                if (Handle == -1L)
                {
					tip.AppendLine(resource.TargetUnacquired);
				}
                else
                {
					tip.AppendLine(resource.TargetAcquired);
				}
                return tip.ToString();
            }
        }

		public string Serialize
        {
            get
            {
                // Find the index
                int idx = 0;
                // The index is 1-based: the first target on the channel yields ":1", the second
                // ":2".
                foreach (IBrinoVexTarget target in Channel.Targets)
                {
                    ++idx;
                    if (target == this)
                        break;
                }

                return Channel.Serialize + ":" + idx.ToString();
            }
        }

        public IBrinoVexChannel Channel { get; private set; }

		public uint SiliconID
		{
			get;
			private set;
		}

		public uint GaldeniaSiliconID
		{
			get;
			private set;
		}

		public bool CanUse
		{
			get;
			set;
		}

		public long Handle
		{
			get;
			private set;
		}
		
		public virtual CyErr Initialize(long handle)
        {
            Handle = handle;

            // Resets both pools to all slots; with four comparator registers the free list becomes
            // 0,1,2,3 and reservations take from the front, so the lowest slot goes first.
            lock(m_bptLock)
                m_setBpts = new List<CyBreakpointData>();
			m_freeBpts = new List<int>();
			for (int i = 0; i < Hardware.BreakPointRegisters.Length; ++i)
            {
                m_freeBpts.Add(i);
            }

			m_setWpts = new List<CyBreakpointData>();
			m_freeWpts = new List<int>();
			for (int i = 0; i < Hardware.WatchPointRegisters.Length; ++i)
            {
                m_freeWpts.Add(i);
            }

			// Recreated here, so fixups set through SetBreakpointDetails do not survive a
			// re-initialization.
			m_bptDetails = new Dictionary<ZalroVioAddress, CyBreakpointDetails>();
			return CyErr.Ok;
        }

		public virtual CyErr PostPortAcquireInitialize(out bool targetInvalidated)
        {
			targetInvalidated = false;
            return CyErr.Ok;
        }

		public virtual CyErr UnInitialize()
        {
            // Undoes the limits that Startup loads and marks the target unacquired again.
            Hardware.UnLoadRdlLimits();
            Handle = -1L;
            return CyErr.Ok;
        }

        public virtual CyErr Startup()
        {
            bool clearOnRead = SupportsCord && GeneralSettings.DisableClearOnRead;
            CyDcSiliconRev rev;
            // The limits need the revision, so they are loaded only when it was read; a failed
            // read is returned unchanged and nothing is loaded.
            CyErr error = GetSiliconRevision(out rev);
            if (error.IsOk)
                Hardware.LoadRdlLimits(GaldeniaSiliconID, rev, clearOnRead);
            return error;
        }

        public CyDataEncoding Endian { get; set; }

        ICyDeviceHardware ICySupportedTarget.Hardware { get { return Hardware; } }
        ICyDcDevice ICySupportedTarget.Device { get { return m_device; } }

		public virtual CyRsltOrErr<bool> IsRunning
        {
            get
            {
                // A failed halt read is passed on as is; an alive step thread counts as running
                // even while the core sits halted between steps.
                CyRsltOrErr<bool> haltResult = IsHalted;
                if (haltResult.IsNotOk)
                    return haltResult;

                if (m_stepThread != null && m_stepThread.IsAlive)
                    return new CyRsltOrErr<bool>(true);
                else
                    return new CyRsltOrErr<bool>(!haltResult.Value);
            }
        }
		#endregion

		#region IZalroVioControllableTarget methods

		public virtual CyErr ReadModifyWriteMem(uint addr, byte[] buf, bool enableNdisable)
        {
            byte[] currentVal;
            // If the read fails nothing is written back; otherwise the modified bytes are written
            // as one block.
            CyErr error = ReadMem(addr, (uint)buf.Length, out currentVal);
            if (error.IsOk)
            {
                for (int ii = 0; ii < buf.Length; ++ii)
                {
                    // True ORs the mask byte into each read byte, false clears those bits.
                    if (enableNdisable)
                        currentVal[ii] |= buf[0];
                    else
                        currentVal[ii] &= (byte)(~buf[0]);
                }

                error = WriteMem(addr, currentVal);
            }
            return error;
        }

		public virtual CyErr SetRunState(CyDeviceState state)
        {
            CyErr error = CyErr.Ok;

            // Before resuming or stepping, a PC that equals the hardware address of a set
            // breakpoint makes the call return Ok without writing the control register.
            if (state == CyDeviceState.Run || state == CyDeviceState.StepInto)
            {
                byte[] pcBuf;
                error = ReadSingleRegister(Hardware.ProgramCounterIndex, out pcBuf);
                if (error.IsNotOk)
                    return error;
                uint pcVal = ZalroVioUtil.CreateNumber(pcBuf);
                lock (m_bptLock)
                {
                    foreach (CyBreakpointData bpt in m_setBpts)
                    {
                        if (pcVal == bpt.Address.HardwareAddress)
                        {
                            return error;
                        }
                    }
                }
            }

            bool usingSwBpts;
            // Software entries are only added once every comparator is taken, so more entries than
            // registers means at least one needs stepping; with 4 registers and 5 breakpoints this
            // is true.
            lock(m_bptLock)
                usingSwBpts = m_setBpts.Count > Hardware.BreakPointRegisters.Length;

            if (state == CyDeviceState.Halt)
            {
                // Stopping and joining the step thread first keeps its later StepInto or Halt
                // writes from landing after this one.
                StopStepThread();
				error = _SetRunState(CyDeviceState.Halt);
			}
            else if (state == CyDeviceState.StepInto)
            {
                StopStepThread();
                error = _SetRunState(CyDeviceState.StepInto);
            }
            else if (state == CyDeviceState.Run)
            {
				// Only a halted target is resumed; if it already runs, error stays Ok and nothing
				// is written.
				CyRsltOrErr<bool> haltState = IsRunning;
				if (haltState.IsNotOk)
					error = haltState.Error;
				else if (!haltState.Value)	//If we are already running then error stays CY_ERR_OK; True means halted.
				{
					if (usingSwBpts == false)
					{
						error = _SetRunState(CyDeviceState.Run);
					}
					else
					{
						// With software breakpoints the core is not simply released: the
						// background thread steps one instruction at a time until it reaches a
						// breakpoint or is stopped.
						m_stepThread = CyBasic.CreateThreadWithInvariantCulture(RunStepLoopThread);

						m_stepThread.IsBackground = true;
                        lock (m_stepThreadLock)
                            m_stepThreadActive = true;

						m_stepThread.Name = "Debugger Step";
						m_stepThread.Start();
					}
				}
			}
            return error;
        }

        private void StopStepThread()
        {
            // The flag is cleared under the lock before the join, so the loop sees it at its next
            // check and exits; Join then waits until it has.
            lock (m_stepThreadLock)
                m_stepThreadActive = false;

            if (m_stepThread != null)
                m_stepThread.Join();
        }

		public CyErr InsertBreakpoint(CyHardwareBreakpointType type, ZalroVioAddress address, uint length)
        {
			CyBreakpointDetails details;
			// A registered fixup replaces both address and length, e.g. mask 3 makes the length 8;
			// otherwise the request passes through unchanged.
			if (m_bptDetails.TryGetValue(address, out details))
            {
				address = details.NewAddress;
				length = (uint) (1 << details.Mask);
			}
			return InsertBreakpoint2(type, address, length);
		}

		public CyErr RemoveBreakpoint(CyHardwareBreakpointType type, ZalroVioAddress address, uint length)
        {
			CyBreakpointDetails details;
			if (m_bptDetails.TryGetValue(address, out details))
            {
				address = details.NewAddress;
				length = (uint) (1 << details.Mask);
			}
			return RemoveBreakpoint2(type, address, length);
		}

		public virtual CyErr Reset(ref ICySupportedTarget target)
        {
            ZalroVioHardwareMgr mgr = GarneZaPlugin.GetAppPlugin().HardwareManager;
			CyErr error;
			// Up to 101 acquire attempts: the first try plus 100 retries while the counter stays
			// above zero.
			int acquires = 100;

			do
            {
                error = target.Channel.AcquireChannel();
                if (error.IsOk)
                    target.Channel.ApplyAllProperties();
			} while (error.IsNotOk && (acquires--) > 0);

			if (error.IsOk) { error = mgr.SelectTarget((IBrinoVexTarget)target); }
            if (error.IsOk) { error = mgr.ResetAcquiredDevice(this.Hardware.PortAcquireData); }
			// A soft reset is added only when the channel is using JTAG transport and the target
			// supports JTAG.
			if (error.IsOk && target.Channel != null && target.Channel.IsTransportActive<ICyJtagChannel>() && target is ICyJtagTarget)
            {
                error = ((ICyJtagTarget)target).SoftReset();
            }
            if (error.IsOk)
            {
				// After the reset the manager's selected target may be a different object, so the
				// caller's reference is replaced and that target runs its post-reset setup.
				target = mgr.SelectedTarget;
                error = mgr.SelectedTarget.PostResetInitialize();
            }
            return error;
        }

		public CyErr SetBreakpointDetails(ZalroVioAddress setAddress, ZalroVioAddress fixupAddress, byte mask)
        {
            // Overwrites any earlier fixup for the same address.
            m_bptDetails[setAddress] = new CyBreakpointDetails(setAddress, fixupAddress, mask);
			return CyErr.Ok;
		}

		ICyAutoDbgTarget ICySupportedTarget.CreateAutomationProxy()
        {
			return new CyAutoDbgTarget(this);
		}

		public CyErr SuppressBreak(ZalroVioAddress address)
        {
            byte[] correctVal;
            CyErr error = CyErr.OK;
            List<CyBreakpointData> allBpts;
            // A snapshot is taken so the lists can change during the removal and reinsertion calls
            // without breaking the loops.
            lock (m_bptLock)
                allBpts = new List<CyBreakpointData>(m_setBpts);
            allBpts.AddRange(m_setWpts);

            foreach (CyBreakpointData bpt in allBpts)
            {
				error = RemoveBreakpoint(bpt.Type, bpt.Address, bpt.Length);
				if (error.IsNotOk)
					return error;
			}

			// All breakpoints and watchpoints are removed before the single step, so the
			// instruction at the current address can execute; they are put back afterward and the
			// first error stops the sequence.
			error = this.SetRunState(CyDeviceState.StepInto);
            if (error.IsNotOk)
                return error;

			// Revert back to original state
			this.ReadAllRegisters(out correctVal);
            foreach (CyBreakpointData bpt in allBpts)
            {
				error = InsertBreakpoint(bpt.Type, bpt.Address, bpt.Length);
				if (error.IsNotOk)
					return error;
			}
			return error;
        }

		#endregion

		#region Properties
		protected ICyArmHardware Hardware { get; private set; }

		protected CyDcSiliconRev SiliconRevision { get; set; }

		protected virtual CyRsltOrErr<bool> IsHalted
        {
            get
            {
                IZalroVioControlRegister haltReg = Hardware.DebugControlRegister;
                CyErr error = CyErr.OK;
                // Up to three reads of the debug control register, pausing 1 ms after each
                // failure; if all fail the last error is returned.
                for (int ii = 0; ii < 3; ++ii)
                {
                    byte[] haltDataVal;
                    error = ReadMem(haltReg.Address, (uint)haltReg.Value.Length, out haltDataVal);
                    if (error.IsOk)
                    {
                        haltReg.ParseValue(haltDataVal);
                        return new CyRsltOrErr<bool>(haltReg.Halt);
                    }
                    else
                    {
                        Thread.CurrentThread.Join(1);
                    }
                }
                return new CyRsltOrErr<bool>(error);
            }
        }

		protected GarneZaSettings GeneralSettings
        {
            get { return CyApp.AquireSettings<GarneZaSettings>(); }
        }
		#endregion

		#region Helper functions

		protected void UpdateDeviceName()
        {
            ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;

			string devName;
			ICyDcDevice dev;

			// The catalog lookup includes the revision only when it is known; the device found is
			// also what ICySupportedTarget.Device returns.
			if (SiliconRevision == CyDcSiliconRev.UNKNOWN)
            {
				devName = catalog.LookupDeviceDisplayName(GaldeniaSiliconID, false);
				dev = catalog.GetDevice(GaldeniaSiliconID);
			}
			else
            {
				devName = catalog.LookupDeviceDisplayName(GaldeniaSiliconID, SiliconRevision, false);
				dev = catalog.GetDevice(GaldeniaSiliconID, SiliconRevision);
			}
            m_device = dev;
			DisplayName = (dev == null) ? "Unknown Device" : dev.PrimaryContainer.DisplayName + " " + devName;
		}

		protected void ClearSiliconRev()
        {
            SiliconRevision = CyDcSiliconRev.UNKNOWN;
        }

		protected virtual CyErr _SetRunState(CyDeviceState state)
        {
            // The whole register is rewritten: Run clears both Halt and Step, Halt sets only Halt,
            // StepInto sets only Step.
            Hardware.DebugControlRegister.Enable = true;
            Hardware.DebugControlRegister.Halt = (state == CyDeviceState.Halt);
            Hardware.DebugControlRegister.Step = (state == CyDeviceState.StepInto);
            return WriteMem(Hardware.DebugControlRegister.Address,
                            Hardware.DebugControlRegister.Value);
        }

        private void RunStepLoopThread()
        {
            try
            {
                CyErr error = CyErr.Ok;
                bool breakpointHit = false;
                // Each pass issues one step, waits for the core to halt again, then reads the PC;
                // the loop ends on a breakpoint match, any error, or a cleared stop flag.
                while (!breakpointHit && error.IsOk)
                {
                    error = _SetRunState(CyDeviceState.StepInto);

                    if (error.IsOk)
                    {
                        CyRsltOrErr<bool> haltStateResult = IsHalted;
                        // Polls every 1 ms until the step completes; if the stop flag is cleared
                        // meanwhile a Halt is written so the wait can end.
                        while (haltStateResult.IsOk && !haltStateResult.Value)
                        {
                            Thread.CurrentThread.Join(1);
                            lock(m_stepThreadLock)
                            {
                                if (!m_stepThreadActive)
                                {
                                    breakpointHit = true;
                                }
                            }
                            if (breakpointHit)
                                _SetRunState(CyDeviceState.Halt);
							haltStateResult = IsHalted;
						}
                        error = haltStateResult.Error;
                    }
                    // Called after every step so derived classes can drop data cached from target
                    // memory or registers before the PC is read.
                    InvalidateCache();

                    byte[] pcBuf = null;
                    if (error.IsOk)
                        error = ReadSingleRegister(Hardware.ProgramCounterIndex, out pcBuf);

                    if (error.IsOk)
                    {
                        // The PC is decoded as SetRunState decodes it. This reading is compared
                        // against breakpoint offsets.
                        uint pcVal = ZalroVioUtil.CreateNumber(pcBuf);
					
                        if (IsBreakpointOnAddress(pcVal))
                        {
                            breakpointHit = true;
                        }
                    }
                    lock(m_stepThreadLock)
                    {
                        if (!m_stepThreadActive)
                        {
                            breakpointHit = true;
                        }
                    }
				}
            }
            finally
            {
                // Clearing the flag in finally leaves it false even when the loop exits by an
                // exception.
                lock(m_stepThreadLock)
                    m_stepThreadActive = false;
            }
        }

		public virtual void InvalidateCache()
        {
        }
		#endregion

		#region Breakpoint Handlers

		/// <summary>
		/// Gives out-parameter readers an empty buffer together with the mode error.
		/// </summary>
		protected CyErr InvalidMode(out byte[] buf)
        {
			buf = new byte[0];
			return InvalidMode();
		}

		protected static CyErr InvalidMode()
        {
			CyErr error = new CyErr("This target does not support the channels current mode");
			return error;
		}

		protected CyErr ReserveBreakpoint(ZalroVioAddress address, uint length, CyHardwareBreakpointType type, out uint bptAddr)
        {
			CyErr error = CyErr.Ok;
			// When no comparator is free, the breakpoint is recorded as a software entry and
			// reported with SW_BPT_ID instead of an error.
			if (m_freeBpts.Count > 0)
            {
                lock (m_bptLock)
                    error = ReserveBreakpoint(m_freeBpts, m_setBpts, Hardware.BreakPointRegisters,
                                              address, length, type, out bptAddr);
            }
            else
            {
                lock(m_bptLock)
                    m_setBpts.Add(new CyBreakpointData(address, SW_BPT_IDX, length, type));
                bptAddr = SW_BPT_ID;
            }
			return error;
		}

		protected CyErr FreeBreakpoint(ZalroVioAddress address, CyHardwareBreakpointType type, out uint bptAddr)
        {
            CyErr error;
            lock(m_bptLock)
                error = FreeBreakpoint(m_freeBpts, m_setBpts, Hardware.BreakPointRegisters, address, type, out bptAddr);
			return error;
		}

		protected CyErr ReserveWatchpoint(ZalroVioAddress address, uint length, CyHardwareBreakpointType type, out uint bptAddr)
        {
			return ReserveBreakpoint(m_freeWpts, m_setWpts, Hardware.WatchPointRegisters, address, length, type, out bptAddr);
		}

		protected CyErr FreeWatchpoint(ZalroVioAddress address, CyHardwareBreakpointType type, out uint bptAddr)
        {
			return FreeBreakpoint(m_freeWpts, m_setWpts, Hardware.WatchPointRegisters, address, type, out bptAddr);
		}

		/// <summary>
		/// Takes the first free slot, records it in the set list and returns that slot's register
		/// address from addrs; an empty pool yields an "All breakpoints set" error and bptAddr 0.
		/// </summary>
		private CyErr ReserveBreakpoint(List<int> source, List<CyBreakpointData> set, uint[] addrs, ZalroVioAddress address, uint length, CyHardwareBreakpointType type, out uint bptAddr)
        {
			CyErr error = CyErr.Ok;
			bptAddr = 0;
			if (source.Count > 0)
            {
				int freeBpt = source[0];
				set.Add(new CyBreakpointData(address, freeBpt, length, type));
				source.RemoveAt(0);
				bptAddr = addrs[freeBpt];
			}
            else
            {
				error = new CyErr("All breakpoints set");
			}

			return error;
		}

		/// <summary>
		/// Removes the first entry that matches both hardware address and type, returns its slot to
		/// the free pool and reports its register address, or SW_BPT_ID for a software entry; with
		/// no match bptAddr is 0 and an error is returned.
		/// </summary>
		protected CyErr FreeBreakpoint(List<int> source, List<CyBreakpointData> set, uint[] addrs, ZalroVioAddress address, CyHardwareBreakpointType type, out uint bptAddr)
        {
			for (int ii = 0; ii < set.Count; ++ii)
            {
				if (set[ii].Address.HardwareAddress == address.HardwareAddress &&
					set[ii].Type == type)
                {
					CyBreakpointData bptIdx = set[ii];
					set.RemoveAt(ii);
					if (bptIdx.Index != SW_BPT_IDX)
                    {
						source.Add(bptIdx.Index);
						bptAddr = addrs[bptIdx.Index];
					}
                    else
                    {
						bptAddr = SW_BPT_ID;
					}
					return CyErr.Ok;
				}
			}
			bptAddr = 0;
			return new CyErr("No breakpoint found at address");
		}

        /// <summary>
        /// Used by the step thread after every step; it compares the PC reading with each set
        /// breakpoint's Offset.
        /// </summary>
        private bool IsBreakpointOnAddress(uint addr)
        {
            lock (m_bptLock)
                foreach (CyBreakpointData bpt in m_setBpts)
                {
                    if (bpt.Address.Offset == addr)
                        return true;
                }
            return false;
        }
		#endregion
	}
}
