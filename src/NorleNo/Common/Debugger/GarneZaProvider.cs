/*
 * Adapts a debugger backend wrapper to the IGarneZaProvider interface used by editor documents and
 * tools. It relays the backend's memory and breakpoint events as plain EventArgs, and it checks
 * the backend run state before reading or writing target memory. It builds breakpoints and
 * watchpoints on the backend and reports the images used for editor markers. Some calls wait for
 * an asynchronous backend reply: the reply callback fills m_result and m_err, and the waiting
 * method polls under m_backendLock. In a graphical app it attaches itself to each newly opened
 * document that is an IGarneZaClient. Dispose detaches every handler it added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    public class GarneZaProvider : IGarneZaProvider, IDisposable
    {
        /// <summary>
        /// Private backing delegate for IGarneZaProvider.MemoryChanged; subscribers attach here
        /// through the explicit event accessors.
        /// </summary>
        private event EventHandler m_memoryChanged;

        private event EventHandler m_breakpointChanged;

        /// <summary>
        /// Stores the collaborators and then subscribes to backend events, so the fields must be
        /// set first. FileOpened is hooked only when the current app is graphical.
        /// </summary>
        public GarneZaProvider(CyBackendWrapper backendWrapper, WellaTo framework, CyStsMsgMgr msgMgr,
                                  CyInterfaceMgr interfaceMgr, object backendLock)
        {
            m_backendWrapper = backendWrapper;
            m_framework = framework;
            m_msgMgr = msgMgr;
            m_interfaceMgr = interfaceMgr;
            m_backendLock = backendLock;

            CyApp app = CyApp.GetCurrentApp();
            if (app.IsGraphical)
            {
                m_framework.DocumentManager.FileOpened += DocumentManager_FileOpened;
            }
            m_backendWrapper.OnMemoryChanged += m_backendWrapper_OnMemoryChanged;
            m_backendWrapper.OnBreakpointChanged += m_backendWrapper_OnBreakpointChanged;
        }

        /// <summary>
        /// Drops the backend's breakpoint details and raises the provider event with
        /// EventArgs.Empty, so subscribers only learn that something changed.
        /// </summary>
        void m_backendWrapper_OnBreakpointChanged(object sender, CyBreakpointEventArgs e)
        {
            OnBreakpointChanged(EventArgs.Empty);
        }

        void m_backendWrapper_OnMemoryChanged(object sender, CyChangedMemoryEventArgs e)
        {
            OnMemoryChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Virtual so that a subclass can intercept or extend the relayed notification.
        /// </summary>
        protected virtual void OnMemoryChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_memoryChanged, this, e);
        }

        protected virtual void OnBreakpointChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_breakpointChanged, this, e);
        }
        #region IGarneZaProvider Members

        /// <summary>
        /// Always the interface manager's static refresh menu id.
        /// </summary>
        CyCommandID IGarneZaProvider.RefreshCommandId { get { return CyInterfaceMgr.RefreshMenuId; } }
        
        /// <summary>
        /// Subscriptions go straight onto the backend's event, so this provider does not relay
        /// these calls and Dispose has nothing to remove for them.
        /// </summary>
        event EventHandler<ZalroVioStateEventArgs> IGarneZaProvider.DebugStateChanged
        {
            add { m_backendWrapper.OnDebugStateChanged += value; }
            remove { m_backendWrapper.OnDebugStateChanged -= value; }
        }

        event EventHandler IGarneZaProvider.MemoryChanged
        {
            add { m_memoryChanged += value; }
            remove { m_memoryChanged -= value; }
        }

        event EventHandler IGarneZaProvider.BreakpointChanged
        {
            add { m_breakpointChanged += value; }
            remove { m_breakpointChanged -= value; }
        }

        /// <summary>
        /// Translates the hardware address to get its address space, then reads only when the
        /// backend is Halted or Running. On success cb runs from the backend's completion lambda
        /// with the returned bytes. Any error from the address translation, the state check or the
        /// request submission calls cb at once with null data.
        /// </summary>
        void IGarneZaProvider.ReadMemory(uint address, ulong size, CyReadMemoryCallback cb)
        {
            CyErr err = m_backendWrapper.DeviceHardware.CreateAddressFromHardware(address, out ZalroVioAddress dbgAddress);
            if (err.IsOk)
            {
                if (m_backendWrapper.RunStatus == CyAutoDbgRunState.eCyAuto_Dbg_RunState_Halted
                    || m_backendWrapper.RunStatus == CyAutoDbgRunState.eCyAuto_Dbg_RunState_Running)
                {
                    // The original uint address, not dbgAddress, is passed with the address space
                    // and echoed back to cb, so callers can match replies to requests.
                    err = m_backendWrapper.ReadMemory<object>(dbgAddress.AddressSpace, address, size,
                        status =>
                        {
                            cb(status.Error, address, status.Data.Data);
                        }, null);
                }
                else
                {
                    err = new CyErr("Cannot process read request while debugger is running");
                }
            }

            // Reached for all three failure paths; err is still Ok only when the request was
            // handed to the backend.
            if (err.IsNotOk)
            {
                cb(err, address, null);
            }
        }

        /// <summary>
        /// Same flow as ReadMemory: translate the address, require Halted or Running, and report
        /// failures at once through cb. Only the error reaches the caller, with no echo of the
        /// address.
        /// </summary>
        void IGarneZaProvider.WriteMemory(uint address, byte[] data, CyWriteMemoryCallback cb)
        {
            CyErr err = m_backendWrapper.DeviceHardware.CreateAddressFromHardware(address, out ZalroVioAddress dbgAddress);
            if (err.IsOk)
            {
                if (m_backendWrapper.RunStatus == CyAutoDbgRunState.eCyAuto_Dbg_RunState_Halted
                    || m_backendWrapper.RunStatus == CyAutoDbgRunState.eCyAuto_Dbg_RunState_Running)
                {
                    err = m_backendWrapper.WriteMemory<object>(dbgAddress.AddressSpace, address, data,
                        status =>
                        {
                            cb(status.Error);
                        }, null);
                }
                else
                {
                    err = new CyErr("Cannot process write request while debugger is running");
                }
            }

            if (err.IsNotOk)
            {
                cb(err);
            }
        }

        /// <summary>
        /// Asks the backend to refresh memory. The backend may then raise OnMemoryChanged, which
        /// reaches subscribers through MemoryChanged.
        /// </summary>
        public void ClearCacheMemory()
        {
            m_backendWrapper.RefreshMemory();
        }

        /// <summary>
        /// True in every run state except Off.
        /// </summary>
        bool IGarneZaProvider.DebuggerLoaded
        {
            get { return m_backendWrapper.RunStatus != CyAutoDbgRunState.eCyAuto_Dbg_RunState_Off; }
        }

        /// <summary>
        /// True in every state except Off, Starting and Ready (a backend loaded, no session), so it is
        /// also true while running.
        /// </summary>
        bool IGarneZaProvider.Debugging
        {
            get
            {
                var runStatus = m_backendWrapper.RunStatus;
                return ((runStatus != CyAutoDbgRunState.eCyAuto_Dbg_RunState_Off) && (runStatus != CyAutoDbgRunState.eCyAuto_Dbg_RunState_Starting)
                    && (runStatus != CyAutoDbgRunState.READY));
            }
        }

        /// <summary>
        /// Only the Halted state counts as ready.
        /// </summary>
        bool IGarneZaProvider.DebuggerReady
        {
            get { return m_backendWrapper.RunStatus == CyAutoDbgRunState.eCyAuto_Dbg_RunState_Halted; }
        }

        /// <summary>
        /// Watchpoints are added while the target is halted, as the other editor actions.
        /// </summary>
        bool IGarneZaProvider.CanAddWatchPoint
        {
            get { return ((IGarneZaProvider)this).DebuggerReady; }
        }

        /// <summary>
        /// Each icon property builds a new pair from the matching GarneZaImage entry, holding its
        /// image id and index.
        /// </summary>
        CyPair<CyUniqueID, int> IGarneZaProvider.SetBreakpointIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.Breakpoint.Id, GarneZaImage.Breakpoint.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.SetTempBreakpointIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.BreakpointTemp.Id, GarneZaImage.BreakpointTemp.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.AddWatchIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.WatchAdd.Id, GarneZaImage.WatchAdd.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.SetNextInstrIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.CurrentLine.Id, GarneZaImage.CurrentLine.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.RunToInstrIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.RunToLine.Id, GarneZaImage.RunToLine.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.WatchpointIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.BreakpointWatch.Id, GarneZaImage.BreakpointWatch.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.WatchpointReadIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.BreakpointWatchRead.Id, GarneZaImage.BreakpointWatchRead.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.WatchpointWriteIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.BreakpointWatchWrite.Id, GarneZaImage.BreakpointWatchWrite.Index); }
        }

        CyPair<CyUniqueID, int> IGarneZaProvider.WatchpointAccessIcon
        {
            get { return new CyPair<CyUniqueID, int>(GarneZaImage.BreakpointWatchAccess.Id, GarneZaImage.BreakpointWatchAccess.Index); }
        }

        bool IGarneZaProvider.IsVariable(string name)
        {
            return m_backendWrapper.IsVariable(name);
        }

        bool IGarneZaProvider.ValidExtension(string path)
        {
            return m_backendWrapper.ValidExtension(path);
        }

        bool IGarneZaProvider.IsSourceFile(string path)
        {
            return m_backendWrapper.IsSourceFile(path);
        }

        /// <summary>
        /// Synchronous wrapper over the asynchronous EvaluateExpression. It clears m_err, submits
        /// the request with GetValueReply as callback, and then sleeps in 100 ms steps until the
        /// reply sets m_err. The returned error is only the submission's result. result gets
        /// m_result, which GetValueReply writes only when the reply is Ok.
        /// </summary>
        CyErr IGarneZaProvider.GetValue(string expression, out string result)
        {
            CyErr err = CyErr.Ok;
            result = null;
            // The lock keeps other calls that use m_err and m_result from running between the
            // request and the read of the reply.
            lock (m_backendLock)
            {
                m_err = null;
                err = m_backendWrapper.EvaluateExpression<object>(expression, GetValueReply, null);

                if (err.IsOk)
                {
                    // Has no timeout: if the reply never arrives, the caller and every waiter on
                    // m_backendLock stay blocked.
                    while (null == m_err)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    result = m_result;
                }
            }
            return err;
        }

        CyErr IGarneZaProvider.GetControl(string var, out ICyIntelliPromptControl control)
        {
            CyErr err = CyErr.Ok;
            control = null;

            // i stops at the first separator, or at var.Length if none is found. For "p->x" it
            // stops at 1.
            int i = 0;
            for (; i < var.Length; ++i)
            {
                if (IsVarSeperator(var[i]))
                {
                    break;
                }
            }
            var.Substring(0, i);

            // The prompt control gets the same backend lock, so its own backend calls are
            // serialized with this provider's.
            control = new ZalroVioIntelliPromptDisplay(m_backendWrapper, var, m_interfaceMgr,
                                                      m_msgMgr,  m_backendLock);
            return err;
        }

        /// <summary>
        /// Hands the expression to the interface manager and always reports Ok.
        /// </summary>
        CyErr IGarneZaProvider.AddWatch(string watch)
        {
            m_interfaceMgr.AddWatch(watch);
            return CyErr.Ok;
        }

        CyErr IGarneZaProvider.AddWatchPoint(string watch, CyAutoDbgWatchType access)
        {
            return m_backendWrapper.AddBreakpoint(new CyWatchpoint(watch, access, false,
                                                                   0, string.Empty));
        }

        /// <summary>
        /// Collects the breakpoints at address, using only those whose hardware address resolves.
        /// With a filter, a breakpoint matches if any bit number in bits applies, so an empty bits
        /// never matches a filtered breakpoint. A memory watchpoint matches when address lies in
        /// its aligned block. Any other breakpoint must have backend data at exactly address.
        /// </summary>
        ICollection<ICyBreakpoint> IGarneZaProvider.GetBreakpointsAt(ulong address, params byte[] bits)
        {
            List<ICyBreakpoint> bps = new List<ICyBreakpoint>();
            foreach (CyBreakpoint bpt in m_backendWrapper.Breakpoints)
            {
                ulong hwAddr;
                CyErr err = bpt.GetHardwareAddress(out hwAddr);
                if (err.IsOk)
                {
                    if (bpt.BreakpointFilter != null)
                    {
                        foreach (byte bitNum in bits)
                        {
                            if (bpt.BreakpointFilter.AppliesTo(address, bitNum))
                            {
                                bps.Add(bpt);
                                break;
                            }
                        }
                    }
                    else if (bpt is CyMemoryWatchpoint)
                    {
                        CyMemoryWatchpoint wpt = (CyMemoryWatchpoint)bpt;
                        // With IgnoreBits = 2 the mask clears the low two bits, giving a 4-byte
                        // block. A watchpoint at 0x1004 then covers 0x1004 to 0x1007, so address
                        // 0x1006 masks to 0x1004 and matches.
                        ulong bytemask = (ulong)~((1 << wpt.IgnoreBits) - 1);
                        if ((wpt.HardwareAddress & bytemask) <= (address & bytemask) &&
                            ((wpt.HardwareAddress & bytemask) + (ulong)(1 << wpt.IgnoreBits)) > (address & bytemask))
                            bps.Add(wpt);
                    } 
                    else if
                       (bpt.BackendData != null && 
                        bpt.BackendData.Address == address)
                    { 
                       bps.Add(bpt);
                    }
                }
            }
            return bps;
        }
        

        /// <summary>
        /// Converts the byte size to ignore bits, the form GetBreakpointsAt uses for its range
        /// test. The filter is set before adding, so the backend's list holds the watchpoint with
        /// its filter already attached.
        /// </summary>
        CyErr IGarneZaProvider.AddAddrWatchPoint(ulong address, ulong size, CyAutoDbgWatchType type, ICyBreakpointFilter filter)
        {
            byte ignorebits = CyMemoryWatchpoint.GetMaskedIgnoreBits(size);
            CyMemoryWatchpoint wpt = new CyMemoryWatchpoint(address, ignorebits, type, false, 0, string.Empty);
            wpt.BreakpointFilter = filter;
            return m_backendWrapper.AddBreakpoint(wpt);
        }

        /// <summary>
        /// bpt must be a CyBreakpoint, as the ones returned by GetBreakpointsAt and GetBreakpoint
        /// are; any other implementation throws on the cast.
        /// </summary>
        CyErr IGarneZaProvider.RemoveBreakpoint(ICyBreakpoint bpt)
        {
            return m_backendWrapper.RemoveBreakpoint((CyBreakpoint)bpt);
        }

        /// <summary>
        /// Copies the breakpoints into an array and sets them as the selection of the app plugin's
        /// single breakpoint menu. It then returns that same menu object, so each call replaces the
        /// selection left by the previous call.
        /// </summary>
        CyPopupMenu IGarneZaProvider.GetBreakpointMenu(ICollection<ICyBreakpoint> bps)
        {
            CyBreakpoint[] myBreakpoints = new CyBreakpoint[bps.Count];
            
            int x = 0;
            foreach (ICyBreakpoint bpt in bps)
            {
               myBreakpoints[x++] = (CyBreakpoint)bpt;
            }

            GarneZaPlugin.GetAppPlugin().DebugInterfaceMgr.AutoDbgBrkPtMgr.BrkPtMenu.Selected = myBreakpoints;
            return GarneZaPlugin.GetAppPlugin().DebugInterfaceMgr.AutoDbgBrkPtMgr.BrkPtMenu;
        }

        /// <summary>
        /// Returns the first enabled breakpoint whose Location equals location. Disabled
        /// breakpoints at that location are skipped, and null means none matched.
        /// </summary>
        ICyBreakpoint IGarneZaProvider.GetBreakpoint(string location)
        {
            CyBreakpoint foundBreakpoint = null;
            foreach (CyBreakpoint b in m_backendWrapper.Breakpoints)
            {
                if (location == b.Location & b.Enabled)
                {
                    foundBreakpoint = b;
                    break;
                }
            }
            return foundBreakpoint;
        }

        /// <summary>
        /// temp selects a temporary breakpoint, which gets the SetTempBreakpointIcon image instead
        /// of SetBreakpointIcon.
        /// </summary>
        CyErr IGarneZaProvider.SetBreakpoint(string file, int line, bool temp)
        {
            CyBreakpoint newbrkpt = new CyFileLineBreakpoint(file, line, temp,
                                                             0, string.Empty);
            return m_backendWrapper.AddBreakpoint(newbrkpt);
        }

        /// <summary>
        /// Runs under m_backendLock because it clears m_result and m_err, which GetValue also uses.
        /// It returns m_err when that is set, otherwise the error from Jump.
        /// </summary>
        CyErr IGarneZaProvider.SetNextInstruction(string file, int line)
        {
            CyErr err;
            
            lock (m_backendLock)
            {
                m_result = null;
                err = m_backendWrapper.Jump(file, line);

                if (err.IsOk)
                {
                    m_err = null;
                    while (null != m_err)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    err = m_err ?? err;
                }
            }

            return err;
        }

        /// <summary>
        /// Same locking and result handling as SetNextInstruction, but it asks the backend to
        /// execute until file and line.
        /// </summary>
        CyErr IGarneZaProvider.RunToInstruction(string file, int line)
        {
            CyErr err;
            
            lock (m_backendLock)
            {
                m_result = null;
                err = m_backendWrapper.ExecUntil(file, line);

                if (err.IsOk)
                {
                    m_err = null;
                    while (null != m_err)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    err = m_err ?? err;
                }
            }

            return err;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Characters that end the first name in a member access or index expression, such as
        /// "a.b", "p-&gt;x" or "arr[0]".
        /// </summary>
        private static bool IsVarSeperator(char token)
        {
            return '.' == token || '-' == token || '>' == token || '[' == token || ']' == token;
        }

        /// <summary>
        /// Completion callback for GetValue. Setting m_err is what ends GetValue's wait loop, and
        /// m_result changes only on success.
        /// </summary>
        private void GetValueReply(CyCompletedCommandStatus<CyReturnedData, object> st)
        {
            m_err = st.Error;
            if (st.Error.IsOk)
            {
                m_result = st.Data.Data;
            }
        }

        /// <summary>
        /// Looks the document up again by canonical name. Only documents that implement
        /// IGarneZaClient get this provider.
        /// </summary>
        void DocumentManager_FileOpened(object sender, CyDocumentEventArgs args)
        {
            ICyDocument doc = m_framework.DocumentManager.FindOpenDocumentByCanonicalName(args.CanonicalName);
            if (doc is IGarneZaClient)
            {
                ((IGarneZaClient)doc).AttachProvider(this);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Standard dispose pattern: clean up through Dispose(true), then suppress the finalizer,
        /// which would only call Dispose(false).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~GarneZaProvider()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only an explicit Dispose does any work; the finalizer path leaves the managed handlers
        /// and references alone. After this the collaborator fields are null, so any later member
        /// call that uses them throws NullReferenceException.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                m_backendWrapper.OnMemoryChanged -= m_backendWrapper_OnMemoryChanged;
                m_backendWrapper.OnBreakpointChanged -= m_backendWrapper_OnBreakpointChanged;

                if (null != m_framework)
                {
                    m_framework.DocumentManager.FileOpened -= DocumentManager_FileOpened;
                }
                m_backendWrapper = null;
                m_framework = null;
                m_msgMgr = null;
                m_interfaceMgr = null;
            }
        }

        #endregion

        #region Data members
        private CyBackendWrapper m_backendWrapper;
        private WellaTo m_framework;
        private CyStsMsgMgr m_msgMgr;
        private CyInterfaceMgr m_interfaceMgr;

        /// <summary>
        /// Latest successful value written by GetValueReply and read by GetValue after the wait.
        /// </summary>
        private string m_result;
        /// <summary>
        /// Reply error written by GetValueReply; null means no reply yet, which GetValue's loop
        /// relies on.
        /// </summary>
        private CyErr m_err;

        /// <summary>
        /// Supplied by the constructor and also passed to each prompt control; it guards the
        /// m_result and m_err handoff.
        /// </summary>
        readonly object m_backendLock;
        #endregion
    }
}
