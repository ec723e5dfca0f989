namespace NorleNo.Common.Debugger
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;
    using NorleNo.Common.Debugger.Cache;
    using NorleNo.Common.Debugger.Properties;
    using NorleNo.Common.Transport;
    using NorleNo.Common.Base.CParser;
    using NorleNo.Common.Db.DeviceDb.Catalog;
    using NorleNo.JalneMex;
    using NorleNo.Framework;

    /// <summary>
    /// Wrapper to allow for calls to backend to not cause re-entrance problems. */
    /// </summary>
    public partial class CyBackendWrapper : ICyCachedMemoryProvider, ICyMemoryProvider
    {
        #region COMPLETION CLASSES

        /// <summary>
        /// Class to synchronously run commands.
        /// </summary>
        public class CyBackendWrapperSync
        {
            private CyBackendWrapper m_backend;

            /// <summary>
            /// Initializes a new instance of the <see cref="CyBackendWrapperSync" /> class.
            /// </summary>
            /// <param name="backend">the backend being wrapped.</param>
            internal CyBackendWrapperSync(CyBackendWrapper backend)
            {
                m_backend = backend;
            }

            /// <summary>
            /// Assigns the register.
            /// </summary>
            /// <param name="name">The name.</param>
            /// <param name="data">The data.</param>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr AssignRegister(string name, byte[] data)
            {
                // The event is set only after the wrapper's own callback has updated the caches,
                // so by the time this method returns the register cache already reflects the
                // assignment.
                AutoResetEvent mutex = new AutoResetEvent(false);
                // Assigning a register yields no value the caller needs, so the extractor always
                // returns zero.
                SyncData<CyReturnedVariableList, uint> sync = new SyncData<CyReturnedVariableList, uint>((arg) => 0);

                // The synchronous callback chains the normal AssignVariableCallback with the
                // signal. The user callback in sync is reached only on failure, through the error
                // path of AssignVariableCallback.
                CyErr error = m_backend.DoAssignRegister<SyncData<CyReturnedVariableList, uint>>((arg) => { m_backend.AssignVariableCallback(arg); mutex.Set(); }, name, data, new CyCommandComplete<CyReturnedVariableList, SyncData<CyReturnedVariableList, uint>>(sync.Callback), sync);

                // Waits with no timeout. A backend that never calls back blocks this thread for
                // good.
                if (error.IsOk) mutex.WaitOne();

                return error;
            }

            /// <summary>
            /// Gets the register data.
            /// </summary>
            /// <param name="name">The name.</param>
            /// <param name="value">The value.</param>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr GetRegisterData(string name, out uint value)
            {
                AutoResetEvent mutex = new AutoResetEvent(false);
                // The extractor keeps only the register value from the (name, value) pair
                // delivered to the user callback.
                SyncData<CyPair<string, uint>, uint> sync = new SyncData<CyPair<string, uint>, uint>((arg) => arg.Second);

                // DoGetRegisterData may answer from the cache and call the user callback inline
                // without issuing a backend request, so the user callback also sets the event.
                CyErr error = m_backend.DoGetRegisterData<SyncData<CyPair<string, uint>, uint>>((arg) => { m_backend.GetRegistersCallback2(arg); mutex.Set(); }, name, new CyCommandComplete<CyPair<string, uint>, SyncData<CyPair<string, uint>, uint>>((st) => { sync.Callback(st); mutex.Set(); }), sync);

                if (error.IsOk) mutex.WaitOne();

                // A command that was accepted but failed on completion reports the completion
                // error. An error from the initial send takes precedence.
                if (error.IsOk && sync.Error.IsNotOk)
                {
                    error = sync.Error;
                }

                // When sync.Callback never ran, Data is still default(uint), so the value is 0.
                value = sync.Data;

                return error;
            }

            /// <summary>
            /// Steps into.
            /// </summary>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr StepInto()
            {
                // The run-type commands below all follow one pattern. RunCommandComplete updates
                // RunStatus and RunSent first, and only then is the waiting thread released.
                // Release means the command was accepted by the target, not that the target has
                // halted again.
                AutoResetEvent mutex = new AutoResetEvent(false);
                // StepInto marks RunSent only when the send succeeds. After a failed send no
                // callback is awaited.
                CyErr error = m_backend.StepInto((status) => { m_backend.RunCommandComplete(status); mutex.Set(); });
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Steps the out.
            /// </summary>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr StepOut()
            {
                AutoResetEvent mutex = new AutoResetEvent(false);
                CyErr error = m_backend.StepOut((status) => { m_backend.RunCommandComplete(status); mutex.Set(); });
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Steps out a number of times.
            /// </summary>
            /// <param name="levels">The number of levels.</param>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr StepOut(int levels)
            {
                // Multi-level step out: the event fires after the first step-out is accepted. The
                // remaining levels are driven later from TargetStopped.
                AutoResetEvent mutex = new AutoResetEvent(false);
                CyErr error = m_backend.StepOut((status) => { m_backend.RunCommandComplete(status); mutex.Set(); }, levels);
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Steps the over.
            /// </summary>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr StepOver()
            {
                AutoResetEvent mutex = new AutoResetEvent(false);
                CyErr error = m_backend.StepOver((status) => { m_backend.RunCommandComplete(status); mutex.Set(); });
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Steps into instruction.
            /// </summary>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr StepIntoInstr()
            {
                AutoResetEvent mutex = new AutoResetEvent(false);
                CyErr error = m_backend.StepIntoInstr((status) => { m_backend.RunCommandComplete(status); mutex.Set(); });
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Steps over instruction.
            /// </summary>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr StepOverInstr()
            {
                AutoResetEvent mutex = new AutoResetEvent(false);
                CyErr error = m_backend.StepOverInstr((status) => { m_backend.RunCommandComplete(status); mutex.Set(); });
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Continues the execution.
            /// </summary>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr Continue()
            {
                AutoResetEvent mutex = new AutoResetEvent(false);
                CyErr error = m_backend.Continue((status) => { m_backend.RunCommandComplete(status); mutex.Set(); });
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Jumps the specified file.
            /// </summary>
            /// <param name="file">The file.</param>
            /// <param name="line">The line.</param>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr Jump(string file, int line)
            {
                AutoResetEvent mutex = new AutoResetEvent(false);
                CyErr error = m_backend.Jump((status) => { m_backend.RunCommandComplete(status); mutex.Set(); }, file, line);
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Executes the execution until the specified address.
            /// </summary>
            /// <param name="addr">The address.</param>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr ExecUntil(ulong addr)
            {
                AutoResetEvent mutex = new AutoResetEvent(false);
                CyErr error = m_backend.ExecUntil((status) => { m_backend.RunCommandComplete(status); mutex.Set(); }, addr);
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Executes the execution until the specified file and line.
            /// </summary>
            /// <param name="file">The file.</param>
            /// <param name="line">The line.</param>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr ExecUntil(string file, int line)
            {
                AutoResetEvent mutex = new AutoResetEvent(false);
                CyErr error = m_backend.ExecUntil((status) => { m_backend.RunCommandComplete(status); mutex.Set(); }, file, line);
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Stops the execution.
            /// </summary>
            /// <returns>status of the command</returns>
            /// <remarks>Testers will utilize this API.</remarks>
            public NorleNo.Common.Base.CyErr Stop()
            {
                AutoResetEvent mutex = new AutoResetEvent(false);
                // Stop completes through StopCommandComplete, which tears down the session state,
                // rather than through RunCommandComplete.
                CyErr error = m_backend.Stop((status) => { m_backend.StopCommandComplete(status); mutex.Set(); });
                if (error.IsOk) mutex.WaitOne();
                return error;
            }

            /// <summary>
            /// Sync Data.
            /// </summary>
            /// <typeparam name="T1">data being called back with</typeparam>
            /// <typeparam name="T2">returned result</typeparam>
            private class SyncData<T1, T2>
            {
                public delegate T2 GetValueDelegate(T1 data);

                public SyncData(GetValueDelegate del)
                {
                    GetValue = del;
                }

                private GetValueDelegate GetValue { get; set; }

                public T2 Data { get; private set; }

                public CyErr Error { get; private set; }

                /// <summary>
                /// Runs on the backend callback thread. Data and Error are read by the waiting
                /// thread only after the event is set, which orders these writes before that read.
                /// </summary>
                public void Callback(CyCompletedCommandStatus<T1, SyncData<T1, T2>> status)
                {
                    Data = GetValue(status.Data);
                    Error = status.Error;
                }
            }

        }

        #endregion

        #region STATE CLASSES

        /// <summary>
        /// State shared with the backend.
        /// </summary>
        private class CyBackendVariables
        {
            public IGarneZaBackend Backend;
            public CyStsMsgMgr MessageMgr;
            public CyAutoDbgRunState RunStatus;
            /// <summary>
            /// True from the moment a run-type command is accepted until its completion callback
            /// arrives. While it is set, cached halted-state data is treated as stale.
            /// </summary>
            public bool RunSent;
            /// <summary>
            /// Remaining step-out levels after the current one. For example, StepOut(3) stores 2,
            /// and each FUNCTION_FINISHED stop re-issues a step-out and decrements the count until
            /// it reaches 0.
            /// </summary>
            public int StepOutLevels;
        }

        /// <summary>
        /// Cached debugger data.
        /// </summary>
        private class CyCacheVariables
        {
            public CyBreakpointList Breakpoints;
            public CyPathDictionary<FileSystemWatcher> BptFileWatchers;
            /// <summary>
            /// Per-expression queues of callers waiting on one in-flight backend request, so
            /// concurrent readers of the same name share a single query.
            /// </summary>
            public CyDictionary<string, CyLinkedList<InvokeDelegate<CyReturnedVariable>>> GettingVariable;
            /// <summary>
            /// Per-register waiters. A single GetRegisters request serves every name queued while
            /// it is outstanding.
            /// </summary>
            public CyDictionary<string, CyLinkedList<RegisterDelegate>> GettingRegister;
            public CyCache<CyCachedMemory, CyMemoryLocation> MemoryCache;
            public string[] Locals;
            public string[] Globals;
            public CyRegister[] Registers;
            public CyCallStack[] Stack;
            public CyCParser Parser;
            /// <summary>
            /// Keyed by the backend tag's string form. Null until the breakpoint list has been
            /// fetched after a stop.
            /// </summary>
            public CyDictionary<string, uint> BreakpointHitCounts;
            public CyReturnedBreakPoint StoppedLocation;
            public CyDictionary<string, CyReturnedVariable> Variables;
            public CyDictionary<string, uint> RegisterData;
            public int StackLevel;
            /// <summary>
            /// False while a filtered breakpoint's filter is still deciding whether this hit should
            /// really halt.
            /// </summary>
            public bool BreakpointTriggerApproved;
            /// <summary>
            /// Null means unknown. It is cleared on every toggle and on every cache clear, so the
            /// next query goes to the backend.
            /// </summary>
            public bool? GlobalInterruptEnabledState;
        }

        #endregion

        #region DELEGATES

        /// <summary>
        /// Waiter callback for a pending variable or expression. It receives a null value when the
        /// request is cancelled.
        /// </summary>
        private delegate void InvokeDelegate<T>(T data, CyErr err);        
        private delegate void RegisterDelegate(uint data, CyErr err);
        private delegate void DisplayMessage(string location);
        
        #endregion

        #region MEMBERS

        /// <summary>
        /// Locks are supplied by the owner so other components can share them. Where both are
        /// taken, the order is backend lock, then cache lock.
        /// </summary>
        private readonly object m_cacheLock;
        private readonly object m_backendLock;        

        private GarneZaLog m_logWriter;

        private CyThreadSynchronizer m_synchronizer;

        private CyBackendVariables m_backendVars;
        private CyCacheVariables m_cacheVars;

        private string m_debugFile;
        private CyProgramCode m_programData;

        private CyBackendWrapperSync m_sync;

        #endregion

        #region EVENTS
        private event EventHandler<ZalroVioStateEventArgs> m_onDebugStateChanged;
        private event EventHandler<CyChangedMemoryEventArgs> m_onMemoryChanged;
        private event EventHandler<EventArgs> m_onStackLevelChanged;
        private event EventHandler<CyBreakpointEventArgs> m_onBreakpointChanged;
        private event EventHandler<CyLogChangedEventArgs> m_onLogChanged;
        #endregion

        #region INITIALIZATION

        /// <summary>
        /// Initializes a new instance of the <see cref="CyBackendWrapper" /> class.
        /// </summary>
        /// <param name="msgMgr">Status message manager.</param>
        /// <param name="syncer">synchronizer to utilize.</param>
        /// <param name="backendLock">The lock to use when making calls into the backend.</param>
        /// <param name="cacheLock">The lock to use when making calls into thecache.</param>
        public CyBackendWrapper(CyStsMsgMgr msgMgr, ISynchronizeInvoke syncer, object backendLock, object cacheLock)
        {
            m_backendLock = backendLock;
            m_cacheLock = cacheLock;

            m_synchronizer = new CyThreadSynchronizer(syncer);        

            m_backendVars = new CyBackendVariables();
            m_cacheVars = new CyCacheVariables();

            // Starts with no backend. Load must attach one before any command that dereferences
            // Backend.
            m_backendVars.Backend = null;
            m_backendVars.RunSent = false;
            m_backendVars.RunStatus = CyAutoDbgRunState.NOT_READY;
            m_backendVars.MessageMgr = msgMgr;

            m_cacheVars.Breakpoints = new CyBreakpointList();
            // Watchers are keyed by the breakpoint's file path. One watcher per file, shared by
            // all breakpoints in it.
            m_cacheVars.BptFileWatchers = new CyPathDictionary<FileSystemWatcher>(string.Empty);
            m_cacheVars.GettingVariable = new CyDictionary<string, CyLinkedList<InvokeDelegate<CyReturnedVariable>>>();
            m_cacheVars.GettingRegister = new CyDictionary<string, CyLinkedList<RegisterDelegate>>();
            m_cacheVars.Variables = new CyDictionary<string, CyReturnedVariable>();
            m_cacheVars.RegisterData = new CyDictionary<string, uint>();
            m_cacheVars.StoppedLocation = null;            
            m_cacheVars.Parser = new CyCParser();

            // The adapter serves as both reader and writer for the cache, routing misses and
            // writes back through this wrapper's direct memory calls.
            CyMemoryCacheAdapter reader = new CyMemoryCacheAdapter(this); // The brains of the cache..
            m_cacheVars.MemoryCache = new CyCache<CyCachedMemory, CyMemoryLocation>(reader, reader, m_cacheLock, m_backendLock);            
            m_sync = new CyBackendWrapperSync(this);
        }

        #region EVENTS

        /// <summary>
        /// Occurs when on debug state changed.
        /// </summary>
        public event EventHandler<ZalroVioStateEventArgs> OnDebugStateChanged
        {
            // Handler lists are changed under the backend lock because the events are raised from
            // code paths that hold it.
            add
            {
                lock (m_backendLock)
                {
                    m_onDebugStateChanged += value;
                }
            }

            remove
            {
                lock (m_backendLock)
                {
                    m_onDebugStateChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when on memory change.
        /// </summary>
        public event EventHandler<CyChangedMemoryEventArgs> OnMemoryChanged
        {
            add
            {
                lock (m_backendLock)
                {
                    m_onMemoryChanged += value;
                }
            }

            remove
            {
                lock (m_backendLock)
                {
                    m_onMemoryChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when on stack change.
        /// </summary>
        public event EventHandler<EventArgs> OnStackChanged
        {
            add
            {
                lock (m_backendLock)
                {
                    m_onStackLevelChanged += value;
                }
            }

            remove
            {
                lock (m_backendLock)
                {
                    m_onStackLevelChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when on breakpoint changed.
        /// </summary>
        public event EventHandler<CyBreakpointEventArgs> OnBreakpointChanged
        {
            add
            {
                lock(m_backendLock)
                {
                    m_onBreakpointChanged += value;
                }
            }

            remove
            {
                lock (m_backendLock)
                {
                    m_onBreakpointChanged -= value;
                }
            }
        }

        /// <summary>
        /// Occurs when on log changed.
        /// </summary>
        public event EventHandler<CyLogChangedEventArgs> OnLogChanged
        {
            add
            {
                lock (m_backendLock)
                {
                    m_onLogChanged += value;
                }
            }

            remove
            {
                lock (m_backendLock)
                {
                    m_onLogChanged -= value;
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Gets the debugger settings.
        /// </summary>
        private GarneZaSettings DebuggerSettings
        {
            get
            {
                return CyApp.AquireSettings<GarneZaSettings>();
            }
        }

        #region PROPERTIES
        /// <summary>
        /// Gets the endianness of the underlying backend.
        /// </summary>
        public CyDataEncoding Endian
        {
            get
            {
                lock (m_backendLock)
                {
                    // Little-endian is reported when no backend is loaded, so callers always get a
                    // usable encoding.
                    return m_backendVars.Backend != null ? m_backendVars.Backend.Endian : CyDataEncoding.LITTLE_ENDIAN;
                }
            }
        }

        /// <summary>
        /// Gets the hardware this debugger is running on
        /// </summary>
        public ICyDeviceHardware DeviceHardware
        {
            get
            {
                lock (m_backendLock)
                {
                    return (m_backendVars.Backend != null) ? m_backendVars.Backend.DeviceHardware : null;
                }
            }
        }

        /// <summary>
        /// Gets the thread manager.
        /// </summary>
        public CyThreadSynchronizer ThreadManager { get { return m_synchronizer; } }

        /// <summary>
        /// Gets the run status.
        /// </summary>
        public CyAutoDbgRunState RunStatus
        {
            get
            {
                lock (m_backendLock)
                {
                    return m_backendVars.RunStatus;
                }
            }
        }

        /// <summary>
        /// If the target is waiting on target to re-enter halted state.
        /// </summary>
        public bool WillRun
        {
            get
            {
                lock (m_backendLock)
                {
                    return m_backendVars.RunSent;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is a valid variable.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <returns>if the variable exists.</returns>
        public bool IsVariable(string name)
        {
            lock (m_backendLock)
            {
                if (m_backendVars.RunStatus == CyAutoDbgRunState.HALTED && 
                    !m_backendVars.RunSent && 
                    Locals != null &&
                    Arguments != null &&
                    Globals != null &&
                    Registers != null)
                {
                    foreach (string s in Locals)
                    {
                        if (s == name) return true;
                    }

                    foreach (string s in Arguments)
                    {
                        if (s == name) return true;
                    }

                    foreach (string s in Globals)
                    {
                        if (s == name) return true;
                    }

                    foreach (CyRegister r in Registers)
                    {
                        if (r.Name == name) return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the address space for disassembly.
        /// </summary>
        public CyPair<CyAddressSpace, CyAddrRange> DisassemblyAddrSpace
        {
            get
            {
                lock (m_backendLock)
                {
                    // Reads CodeSpace through DeviceHardware, which is assumed non-null whenever a
                    // backend is loaded.
                    return (m_backendVars.Backend != null) ? m_backendVars.Backend.DeviceHardware.CodeSpace : null;
                }
            }
        }

        /// <summary>
        /// Gets the breakpoints.
        /// </summary>
        /// <value>The breakpoints.</value>
        public CyBreakpointList Breakpoints
        {
            get
            {
                // Returns the live list, not a copy. The lock covers only the reference read, so
                // callers that iterate it need m_cacheLock themselves.
                lock (m_cacheLock)
                {
                    return m_cacheVars.Breakpoints;
                }
            }
        }

        /// <summary>
        /// Gets the debug log.
        /// </summary>
        public string Log
        {
            get
            {
                lock (m_backendLock)
                {
                    return m_backendVars.Backend != null ? m_backendVars.Backend.Log : string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the log writer.
        /// </summary>
        public GarneZaLog LogWriter
        {
            get
            {
                return m_logWriter;
            }
        }

        /// <summary>
        /// Gets the blocking interface.
        /// </summary>
        public CyBackendWrapperSync Sync
        {
            get
            {
                return m_sync;
            }
        }

        /// <summary>
        /// Gets the current stopped location.
        /// </summary>
        public CyReturnedBreakPoint StoppedLocation
        {
            get
            {
                lock (m_cacheLock)
                {
                    return m_cacheVars.StoppedLocation;
                }
            }
        }

        /// <summary>
        /// Gets the global variable expressions.
        /// </summary>
        /// <remarks>null if not yet determined.</remarks>
        public string[] Globals
        {
            get
            {
                lock (m_cacheLock)
                {
                    return m_cacheVars.Globals;
                }
            }
        }

        /// <summary>
        /// Gets the register data.
        /// </summary>
        /// <remarks>null if not yet determined.</remarks>
        public CyRegister[] Registers
        {
            get
            {
                lock (m_cacheLock)
                {
                    return m_cacheVars.Registers;
                }
            }
        }

        /// <summary>
        /// Gets the local variable expressions.
        /// </summary>
        /// <remarks>null if not yet determined.</remarks>
        public string[] Locals
        {
            get
            {
                lock (m_cacheLock)
                {
                    return m_cacheVars.Locals;
                }
            }
        }

        /// <summary>
        /// Gets the local variable expressions.
        /// </summary>
        /// <remarks>null if not yet determined.</remarks>
        public string[] Arguments
        {
            // Built from the arguments of the currently selected frame. Stack is replaced with
            // EMPTY rather than null, and StackLevel indexes into it.
            get
            {
                CyReturnedValueType[] vars;
                string[] args;
                lock (m_cacheLock)
                {
                    // StackLevel must be a valid index into Stack. ClearData resets it to 0
                    // together with the stack.
                    vars = m_cacheVars.Stack[m_cacheVars.StackLevel].Arguments;
                    args = new string[vars.Length];
                    for (int i = 0; i < args.Length; i++)
                    {
                        args[i] = vars[i].Expression;
                    }

                    return args;
                }
            }
        }

        /// <summary>
        /// Gets the callstack.
        /// </summary>
        /// <remarks>null if not yet determined.</remarks>
        public CyCallStack[] Stack
        {
            get
            {
                lock (m_cacheLock)
                {
                    return m_cacheVars.Stack;
                }
            }
        }

        /// <summary>
        /// Gets the index into the call stack.
        /// </summary>
        /// <remarks>null if not yet determined.</remarks>
        public int StackLevel
        {
            get
            {
                lock (m_cacheLock)
                {
                    return m_cacheVars.StackLevel;
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Unloads the level debugger.
        /// </summary>
        public void Unload()
        {
            // do this before grabbing the lock
            ClearAllBreakpoints(false);

            lock (m_backendLock)
            {
                // Only an active debug state needs a backend stop. NOT_READY and READY have
                // nothing running on the target.
                if (m_backendVars.RunStatus != CyAutoDbgRunState.NOT_READY && m_backendVars.RunStatus != CyAutoDbgRunState.READY)
                {
                    StopSession();
                }

                // RunStatus and Backend are reset even if the stop failed, so the wrapper is
                // always left unloaded.
                m_backendVars.RunStatus = CyAutoDbgRunState.NOT_READY;
                m_backendVars.Backend = null;
            }
        }

        /// <summary>
        /// Loads the specified backend.
        /// </summary>
        /// <param name="be">The backend.</param>
        public void Load(IGarneZaBackend be)
        {
            lock (m_backendLock)
            {
                // READY means a backend is attached but no debug session is running yet.
                m_backendVars.RunStatus = CyAutoDbgRunState.READY;
                m_backendVars.Backend = be;
            }
        }

        /// <summary>
        /// Devices the changed.
        /// </summary>
        /// <param name="device">The device.</param>
        internal void DeviceChanged(ICyDcDevice device)
        {
            ZalroVio.SuppressUnused(device);
        }

        /// <summary>
        /// Called when _ON_SESSION_COMPLETE_.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="reprogrammed">if set to <c>true</c> [reprogrammed].</param>
        /// <returns>status of the start session command.</returns>
        public CyErr StartSession(ICySupportedTarget target, bool reprogrammed)
        {
            CyErr status = CyErr.Ok;
            bool sent = false;
            CyProjectDebugData projectData;

            if (target == null)
            {
                return new CyErr("No debug target selected.");
            }                       

            // Backend may have been unloaded on another thread, hence the check under the lock.
            lock (m_backendLock)
            {
                if (m_backendVars.Backend != null)
                {
                    projectData = GarneZaPlugin.GetAppPlugin().ProjectData;
                    m_debugFile = projectData.GetDebugFile(target.Processor);
                    // Program data must load before the session starts. A failure here skips
                    // StartSession entirely.
                    status = m_backendVars.Backend.GetProgramData(m_debugFile, out m_programData);
                    if (status.IsOk)
                    {
                        status = m_backendVars.Backend.StartSession(target, reprogrammed, m_debugFile, projectData.SourcePaths(target.Processor));
                    }

                    if (status.IsOk)
                    {
                        // A fresh log per session. The previous one is disposed in StopSession.
                        m_logWriter = new GarneZaLog();
                        m_logWriter.WriteLine(string.Format(zalroviomsg.SessionStarted, m_backendVars.Backend.Name));
                        m_backendVars.RunStatus = CyAutoDbgRunState.LOADED;
                        // The subscription is matched by the unsubscribe in
                        // NotifySessionTerminated.
                        m_backendVars.Backend.OnLogChanged += HandleLogChanged;
                        sent = true;
                    }
                }
                else
                {
                    status = new CyErr("Workspace closed while staring debug.");
                }
            }

            if (status.IsOk)
            {
                // Breakpoint sending and the event are done outside the backend lock, and sending
                // takes the locks itself.
                if (sent)
                {
                    SendBreakpointsToBackend();
                    CyBasic.RaiseEvent(m_onDebugStateChanged, this, new ZalroVioStateEventArgs(ZalroVioState.SESSION_STARTED));
                }
            }

            return status;
        }

        /// <summary>
        /// Stops the session.
        /// </summary>
        /// <returns>status of the stop session command.</returns>
        public CyErr StopSession()
        {
            CyErr status = CyErr.Ok;

            lock (m_backendLock)
            {
                // The writer is disposed but the field keeps the reference, so LogWriter still
                // returns it until the next session replaces it.
                if (m_logWriter != null)
                {
                    m_logWriter.Dispose();
                }

                if (m_backendVars.Backend != null)
                {
                    status = m_backendVars.Backend.StopSession();
                }

                m_debugFile = null;
                m_programData = null;
            }

            return status;
        }

        /// <summary>
        /// Sets up the attach.
        /// </summary>
        /// <returns>if successful.</returns>
        public bool SetupAttachDebugger()
        {
            object mon;
            CyErr err;
            CyReturnedBreakPoint attachTargetBpt;
            Stopwatch sw;

            mon = new object();
            // The caller holds mon while issuing the request, so a callback that completes
            // immediately on another thread blocks until Wait releases the monitor, and its pulse
            // is not lost.
            lock (mon)
            {
                attachTargetBpt = null;
                err = GetStackFrameInfo<object>((st) =>
                {
                    lock(mon)
                    {
                        // A failed query still produces a non-null value, which ends the wait
                        // loop. DATA_ERROR marks the failure.
                        attachTargetBpt = st.Error.IsOk ? st.Data : CyReturnedBreakPoint.DATA_ERROR;
                        Monitor.PulseAll(mon);
                    }
                }, null);
                if (err.IsOk)
                {
                    sw = Stopwatch.StartNew();
                    // 20000 ms total. For example, with no reply the loop runs about 20 iterations
                    // of Wait(1000).
                    while (attachTargetBpt == null && sw.ElapsedMilliseconds < 20000)
                    {
                        Monitor.Wait(mon, 1000);
                    }

                    if (attachTargetBpt == null)
                    {
                        attachTargetBpt = CyReturnedBreakPoint.DATA_ERROR;
                    }
                }
                else
                {
                    attachTargetBpt = CyReturnedBreakPoint.DATA_ERROR;
                }

                // TargetStopped expects a target that was running. Setting RUNNING makes the data
                // callbacks accept their results.
                m_backendVars.RunStatus = CyAutoDbgRunState.RUNNING;
                TargetStopped(attachTargetBpt);

                // Success means a real stop location was obtained. DATA_ERROR covers both send
                // failure and timeout.
                return attachTargetBpt != CyReturnedBreakPoint.DATA_ERROR;
            }
        }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        /// <returns>status of the run command.</returns>
        public CyErr Run()
        {
            CyErr err;

            lock (m_backendLock)
            {
                // RunSent is set before the call because the completion can arrive before Run
                // returns. It is rolled back if the send fails.
                m_backendVars.RunSent = true;
                // Run is sent with false as its last argument, which RunCommandComplete later
                // sees as status.Tag. Step commands send true.
                err = m_backendVars.Backend.Run(DebuggerSettings.RunTo, RunCommandComplete, false);
                if (err.IsNotOk)
                {
                    m_backendVars.RunSent = false;
                }

                return err;
            }
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        /// <returns>status of the stop command.</returns>
        public CyErr Stop()
        {
            return Stop(StopCommandComplete);
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        /// <param name="cb">complete command callback for when the command finishes.</param>
        /// <returns>status of the stop command.</returns>
        internal CyErr Stop(CyCommandComplete<object> cb)
        {
            // Dereferences Backend without a null check. A backend must be loaded.
            lock (m_backendLock)
            {
                return m_backendVars.Backend.Stop(cb, null);
            }
        }

        /// <summary>
        /// Restarts this instance.
        /// </summary>
        public CyErr Restart()
        {
            CyErr status = CyErr.Ok;
            CyProjectDebugData projectData;

            lock (m_backendLock)
            {
                if (m_backendVars.Backend != null)
                {
                    projectData = GarneZaPlugin.GetAppPlugin().ProjectData;
                    status = m_backendVars.Backend.Restart();
                    if (status.IsOk)
                    {
                        // Restart assumes a session was started, so m_logWriter is set.
                        m_logWriter.WriteLine(zalroviomsg.SessionRestarted);
                        m_backendVars.RunStatus = CyAutoDbgRunState.LOADED;
                        // The backend restart drops its breakpoints, so all of them are sent again
                        // before running.
                        SendBreakpointsToBackend();
                        status = Run();
                    }
                }
                else
                {
                    status = new CyErr("Workspace closed while staring debug.");
                }
            }

            // Any failure, including a failed Run, ends the session. StopSession is called outside
            // the backend lock, which it takes itself.
            if (status.IsNotOk)
            {
                StopSession();
            }

            return status;
        }

        /// <summary>
        /// Continues this instance.
        /// </summary>
        /// <returns>status of the continue command.</returns>
        public CyErr Continue()
        {
            return Continue(RunCommandComplete);
        }

        /// <summary>
        /// Continues the specified cb.
        /// </summary>
        /// <param name="cb">callback for when the stop status is done.</param>
        /// <returns>status of the continue command.</returns>
        internal CyErr Continue(CyCommandComplete<bool> cb)
        {
            CyErr err;

            lock (m_backendLock)
            {
                // For the step and continue commands RunSent is set only after a successful send,
                // unlike Run. A completion arriving before that assignment is therefore followed
                // by RunSent = true.
                err = m_backendVars.Backend.Continue(cb, false);

                if (err.IsOk)
                {
                    m_backendVars.RunSent = true;
                }

                return err;
            }
        }

        /// <summary>
        /// Breaks this instance.
        /// </summary>
        /// <returns>status of the break command.</returns>
        public CyErr Break()
        {
            lock (m_backendLock)
            {
                // Break has no completion callback here. The resulting stop arrives through
                // TargetStopped.
                return m_backendVars.Backend.Break<Object>(null, null);
            }
        }

        /// <summary>
        /// Steps the into.
        /// </summary>
        /// <returns>status of the step into command.</returns>
        public virtual CyErr StepInto()
        {            
            CyErr err = StepInto(RunCommandComplete);
            return err;
        }

        /// <summary>
        /// Steps the into.
        /// </summary>
        /// <param name="cb">callback for when the step into finishes.</param>
        /// <returns>status of the step into command.</returns>
        internal CyErr StepInto(CyCommandComplete<bool> cb)
        {
            CyErr err;

            lock (m_backendLock)
            {
                err = m_backendVars.Backend.StepInto(cb, true);

                if (err.IsOk)
                {
                    m_backendVars.RunSent = true;
                }

                return err;
            }
        }

        /// <summary>
        /// Steps the over.
        /// </summary>
        /// <returns>status of the step over command.</returns>
        public CyErr StepOver()
        {
            return StepOver(RunCommandComplete);
        }

        /// <summary>
        /// Steps the over.
        /// </summary>
        /// <param name="cb">callback for when the step over finishes.</param>
        /// <returns>status of the step over command.</returns>
        internal CyErr StepOver(CyCommandComplete<bool> cb)
        {
            CyErr err;

            lock (m_backendLock)
            {
                err = m_backendVars.Backend.StepOver(cb, true);

                if (err.IsOk)
                {
                    m_backendVars.RunSent = true;
                }

                return err;
            }
        }

        /// <summary>
        /// Steps the out.
        /// </summary>
        /// <returns>status of the step out command.</returns>
        public CyErr StepOut()
        {
            return StepOut(RunCommandComplete);
        }

        /// <summary>
        /// Steps the out.
        /// </summary>
        /// <param name="cb">callback for when the step out finishes.</param>
        /// <returns>status of the step out command.</returns>
        internal CyErr StepOut(CyCommandComplete<bool> cb)
        {
            CyErr err;

            lock (m_backendLock)
            {
                // Stepping out is relative to the innermost frame, so a selected outer frame is
                // reset to 0 first. SetStackFrame re-enters m_backendLock, which the reentrant
                // monitor allows.
                lock (m_cacheLock)
                {
                    if (m_cacheVars.StackLevel != 0)
                    {
                        SetStackFrame(0, null);
                    }
                }

                err = m_backendVars.Backend.StepOut(cb, true);

                if (err.IsOk)
                {
                    m_backendVars.RunSent = true;
                }

                return err;
            }
        }

        /// <summary>
        /// Steps into instr.
        /// </summary>
        /// <returns>status of the step into instruction command.</returns>
        public CyErr StepIntoInstr()
        {
            return StepIntoInstr(RunCommandComplete);
        }

        /// <summary>
        /// Steps into instr.
        /// </summary>
        /// <param name="cb">callback for when the step into instr finishes.</param>
        /// <returns>status of the step into instruction command.</returns>
        internal CyErr StepIntoInstr(CyCommandComplete<bool> cb)
        {
            CyErr err;

            lock (m_backendLock)
            {
                err = m_backendVars.Backend.StepIntoInstr(cb, true);

                if (err.IsOk)
                {
                    m_backendVars.RunSent = true;
                }

                return err;
            }
        }

        /// <summary>
        /// Steps the over instr.
        /// </summary>
        /// <returns>status of the step over instruction command.</returns>
        public CyErr StepOverInstr()
        {
            return StepOverInstr(RunCommandComplete);
        }

        /// <summary>
        /// Steps over instr.
        /// </summary>
        /// <param name="cb">callback for when the step over instr finishes.</param>
        /// <returns>status of the step over instruction command.</returns>
        internal CyErr StepOverInstr(CyCommandComplete<bool> cb)
        {
            CyErr err;

            lock (m_backendLock)
            {
                err = m_backendVars.Backend.StepOverInstr(cb, true);

                if (err.IsOk)
                {
                    m_backendVars.RunSent = true;
                }

                return err;
            }
        }

        /// <summary>
        /// Steps out a number of levels.
        /// </summary>
        /// <param name="levels">The number of levels to step out.</param>
        /// <returns>status of the step out levels command.</returns>
        public CyErr StepOut(int levels)
        {
            return StepOut(RunCommandComplete, levels);
        }

        /// <summary>
        /// Steps the out.
        /// </summary>
        /// <param name="cb">callback for when the step out finishes.</param>
        /// <param name="levels">The levels.</param>
        /// <returns>status of the step out levels command.</returns>
        internal CyErr StepOut(CyCommandComplete<bool> cb, int levels)
        {
            // Issues the first step-out and records the remaining levels. For example, levels = 3
            // stores StepOutLevels = 2.
            CyErr err = StepOut(cb);
            lock (m_backendLock)
            {
                if (err.IsOk)
                {
                    // The decremented value is stored only when the first step was accepted. On
                    // failure the previous count stays.
                    m_backendVars.StepOutLevels = levels = levels - 1;
                }
            }
            return err;
        }

        /// <summary>
        /// Jumps the specified file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="line">The line.</param>
        /// <returns>status of the jump command.</returns>
        public CyErr Jump(string file, int line)
        {
            return Jump(RunCommandComplete, file, line);
        }

        /// <summary>
        /// Jumps the specified file.
        /// </summary>
        /// <param name="cb">callback for when the jump finishes.</param>
        /// <param name="file">The file.</param>
        /// <param name="line">The line.</param>
        /// <returns>status of the jump command.</returns>
        internal CyErr Jump(CyCommandComplete<bool> cb, string file, int line)
        {
            CyErr err;

            lock (m_backendLock)
            {
                err = m_backendVars.Backend.Jump(cb, false, file, line);

                if (err.IsOk)
                {
                    m_backendVars.RunSent = true;
                }

                return err;
            }
        }

        /// <summary>
        /// Executes the until.
        /// </summary>
        /// <param name="addr">The addr.</param>
        /// <returns>status of the exec until command.</returns>
        public CyErr ExecUntil(ulong addr)
        {
            return ExecUntil(RunCommandComplete, addr);
        }

        /// <summary>
        /// Execs the until.
        /// </summary>
        /// <param name="cb">callback for when the exec until finishes.</param>
        /// <param name="addr">The addr.</param>
        /// <returns>status of the exec until command.</returns>
        internal CyErr ExecUntil(CyCommandComplete<bool> cb, ulong addr)
        {
            CyErr err;

            lock (m_backendLock)
            {
                err = m_backendVars.Backend.ExecUntil(cb, false, addr);

                if (err.IsOk)
                {
                    m_backendVars.RunSent = true;
                }

                return err;
            }
        }

        /// <summary>
        /// Executes the until.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="line">The line.</param>
        /// <returns>status of the exec until command.</returns>
        public CyErr ExecUntil(string file, int line)
        {
            return ExecUntil(RunCommandComplete, file, line);
        }

        /// <summary>
        /// Execs the until.
        /// </summary>
        /// <param name="cb">callback for when the execution until finishes.</param>
        /// <param name="file">The file.</param>
        /// <param name="line">The line.</param>
        /// <returns>status of the exec until command.</returns>
        internal CyErr ExecUntil(CyCommandComplete<bool> cb, string file, int line)
        {
            CyErr err;

            lock (m_backendLock)
            {
                err = m_backendVars.Backend.ExecUntil(cb, false, file, line);

                if (err.IsOk)
                {
                    m_backendVars.RunSent = true;
                }

                return err;
            }
        }

        /// <summary>
        /// Gets the global interrupts enable state.
        /// </summary>
        /// <param name="cb">callback for when the use requsted data is available.</param>
        /// <param name="tag">user set data.</param>
        /// <returns>status of the command</returns>
        public CyErr AreGlobalInterruptsEnabled<T>(CyCommandComplete<bool, T> cb, T tag)
        {
            // Cached answer, read without a lock. The callback runs synchronously on the caller's
            // thread in that case.
            bool? state = m_cacheVars.GlobalInterruptEnabledState;
            if (state.HasValue)
            {
                cb(new CyCompletedCommandStatus<bool, T>(tag, state.Value));
                return CyErr.Ok;
            }

            lock (m_backendLock)
            {
                return m_backendVars.Backend.AreGlobalInterruptsEnabled(
                (status) =>
                {
                    // The cache is filled from whatever thread delivers the completion, and only
                    // when status carries no error.
                    if (status.IsOK)
                    {
                        m_cacheVars.GlobalInterruptEnabledState = status.Data;
                    }
                    cb(status);
                }, tag);
            }
        }

        /// <summary>
        /// Toggles the global interrupts enabled.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <returns>
        /// status of the command
        /// </returns>
        public CyErr ToggleGlobalInterruptEnable<T>(bool enable, CyCommandComplete<T> cb, T tag)
        {
            lock (m_backendLock)
            {
                return m_backendVars.Backend.ToggleGlobalInterruptEnable(enable,
                (status) =>
                {
                    // The new state is not inferred from enable. It is re-read from the backend on
                    // the next query.
                    m_cacheVars.GlobalInterruptEnabledState = null;
                    cb(status);
                }, tag);
            }
        }

        /// <summary>
        /// Assigns the variable.
        /// </summary>
        /// <typeparam name="T">client sent data</typeparam>
        /// <param name="name">The name.</param>
        /// <param name="expr">The expressio to set.</param>
        /// <param name="errorCb">callback when there is an error.</param>
        /// <param name="tag">user set data.</param>
        /// <returns>status of the command</returns>
        public CyErr AssignVariable<T>(string name, string expr, CyCommandComplete<CyReturnedVariableList, T> errorCb, T tag)
        {
            // Associates the user callback with its tag. AssignVariableCallback calls it only on
            // failure and otherwise refreshes the variable caches.
            CyCallbackAssoc<CyReturnedVariableList, T> cb = new CyCallbackAssoc<CyReturnedVariableList, T>(errorCb, tag);

            lock (m_backendLock)
            {
                return m_backendVars.Backend.VarSetValue(
                    this.AssignVariableCallback, cb, name, expr);
            }
        }

        /// <summary>
        /// Assigns the register.
        /// </summary>
        /// <typeparam name="T">caller sent data</typeparam>
        /// <param name="name">The name.</param>
        /// <param name="data">The data.</param>
        /// <param name="errorCb">callback when there is an error.</param>
        /// <param name="tag">user set data.</param>
        /// <returns>status of the command</returns>
        public CyErr AssignRegister<T>(string name, byte[] data, CyCommandComplete<CyReturnedVariableList, T> errorCb, T tag)
        {
            return DoAssignRegister(this.AssignVariableCallback, name, data, errorCb, tag);
        }

        /// <summary>
        /// Assigns the register.
        /// </summary>
        /// <typeparam name="T">caller sent data</typeparam>
        /// <param name="syncCb">synchronous portion of the callback</param>
        /// <param name="name">The name.</param>
        /// <param name="data">The data.</param>
        /// <param name="errorCb">callback when there is an error.</param>
        /// <param name="tag">user set data.</param>
        /// <returns>status of the command</returns>
        private CyErr DoAssignRegister<T>(CyCommandComplete<CyReturnedVariableList, CyCallbackAssoc<CyReturnedVariableList, T>> syncCb, string name, byte[] data, CyCommandComplete<CyReturnedVariableList, T> errorCb, T tag)
        {
            // syncCb is the callback the backend invokes. The public overload passes
            // AssignVariableCallback, and the blocking overload wraps it to signal completion.
            CyCallbackAssoc<CyReturnedVariableList, T> cb = new CyCallbackAssoc<CyReturnedVariableList, T>(errorCb, tag);

            lock (m_backendLock)
            {
                return m_backendVars.Backend.SetRegisterValue(
                    syncCb, cb, name, data); ;
            }
        }

        /// <summary>
        /// Sets the stack frame.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="errorCb">callback when there is an error.</param>
        /// <returns>status of the command.</returns>
        public CyErr SetStackFrame(int level, CyCommandComplete<int> errorCb)
        {
            lock (m_cacheLock)
            {
            
            }

            // The requested level travels as the tag so that the callback can store it as
            // StackLevel on success.
            CyCallbackAssoc<int> cb = new CyCallbackAssoc<int>(errorCb, level);

            lock (m_backendLock)
            {
                // The callback only stores the level and refetches locals on success. errorCb is
                // invoked only when the change fails or the target is no longer halted.
                return m_backendVars.Backend.SetCallStackLevel
                    (this.SetStackFrameCallback, cb, 1, level); ;
            }
        }
      
        /// <summary>
        /// Updates the variables.
        /// </summary>
        /// <returns>status of the update variables command.</returns>
        public CyErr UpdateVariables()
        {
            lock (m_backendLock)
            {
                return m_backendVars.Backend.VarUpdate<object>(this.UpdateVariableCallback, null);
            }
        }

        /// <summary>
        /// Gets the variable data.
        /// </summary>
        /// <typeparam name="T">user sent data</typeparam>
        /// <param name="name">name of the variable to query.</param>
        /// <param name="cb">callback for when the use requsted data is available.</param>
        /// <param name="tag">user set data.</param>
        /// <returns>status of the command</returns>
        public CyErr GetVariableData<T>(string name, CyCommandComplete<CyReturnedVariable, T> cb, T tag)
        {
            CyErr err;
            lock (m_backendLock)
            {
                lock (m_cacheLock)
                {
                    // Variables are served only for a halted target with no run pending. Otherwise
                    // an error is returned and cb is never called.
                    if (m_backendVars.RunStatus == CyAutoDbgRunState.HALTED && !m_backendVars.RunSent)
                    {
                        // An empty Value marks an entry invalidated by a write or a variable
                        // update, which forces a fresh query.
                        if (m_cacheVars.Variables.ContainsKey(name) &&
                            m_cacheVars.Variables[name].Value != string.Empty)
                        {
                            err = CyErr.Ok;
                            cb(new CyCompletedCommandStatus<CyReturnedVariable, T>(tag, CyErr.Ok, m_cacheVars.Variables[name]));
                        }
                        else if (m_cacheVars.GettingVariable.ContainsKey(name))
                        {
                            err = CyErr.Ok;
                            CyLinkedList<InvokeDelegate<CyReturnedVariable>> list =
                                m_cacheVars.GettingVariable[name];
                            // When called from the cache or a queue, cb runs while both locks are
                            // held, so it must not block on another thread that needs them.
                            list.AddLast((data, error) => { cb(new CyCompletedCommandStatus<CyReturnedVariable, T>(tag, error, data)); });
                        }
                        else
                        {
                            CyLinkedList<InvokeDelegate<CyReturnedVariable>> list = new CyLinkedList<InvokeDelegate<CyReturnedVariable>>();
                            list.AddLast((data, error) => { cb(new CyCompletedCommandStatus<CyReturnedVariable, T>(tag, error, data)); });
                            // The queue is registered before the send so that a completion
                            // arriving on another thread finds it.
                            m_cacheVars.GettingVariable[name] = list;

                            // Read-only expressions go through expression evaluation. Plain names
                            // use the variable object API, whose results are cached in Variables.
                            if (IsExpression(name))
                            {
                                err = m_backendVars.Backend.EvaluateExpression<string>(EvaluateExpressionCallback, name, name);
                            }
                            else
                            {
                                err = m_backendVars.Backend.VarGetData<string>(GetVariableDataCallback, name, name);
                            }

                            // A failed send removes the queue so the next call retries. The
                            // just-queued cb is dropped without being invoked.
                            if (err.IsNotOk)
                            {
                                m_cacheVars.GettingVariable.Remove(name);
                            }
                        }
                    }
                    else
                    {
                        err = new CyErr("Error");
                    }
                }
            }

            return err;
        }

        /// <summary>
        /// Gets the expression data.
        /// </summary>
        /// <typeparam name="T">user sent data</typeparam>
        /// <param name="name">name of the variable to query.</param>
        /// <param name="cb">callback for when the use requsted data is available.</param>
        /// <param name="tag">user set data.</param>
        /// <returns>status of the command</returns>
        public CyErr GetRegisterData<T>(string name, CyCommandComplete<CyPair<string, uint>, T> cb, T tag)
        {
            return DoGetRegisterData<T>((arg) => { GetRegistersCallback2(arg); }, name, cb, tag);
        }

        /// <summary>
        /// Gets the register data.
        /// </summary>
        /// <typeparam name="T">user sent data</typeparam>
        /// <param name="cbSync">synchronous callback</param>
        /// <param name="name">name of the variable to query.</param>
        /// <param name="cb">callback for when the use requsted data is available.</param>
        /// <param name="tag">user set data.</param>
        /// <returns>status of the command</returns>
        private CyErr DoGetRegisterData<T>(CyCommandComplete<CyReturnedRegisters, string> cbSync, string name, CyCommandComplete<CyPair<string, uint>, T> cb, T tag)
        {
            CyErr err;
            lock (m_backendLock)
            {
                lock (m_cacheLock)
                {
                    // Values cached since the last stop or register write are returned
                    // immediately.
                    if (m_cacheVars.RegisterData.ContainsKey(name))
                    {
                        err = CyErr.Ok;
                        cb(new CyCompletedCommandStatus<CyPair<string, uint>, T>(tag, CyErr.Ok, new CyPair<string, uint>(name, m_cacheVars.RegisterData[name])));
                    }
                    else if (m_cacheVars.GettingRegister.ContainsKey(name))
                    {
                        CyLinkedList<RegisterDelegate> list =
                            m_cacheVars.GettingRegister[name];
                        list.AddLast((data, error) => { cb(new CyCompletedCommandStatus<CyPair<string, uint>, T>(tag, error, new CyPair<string, uint>(name, data))); });
                        err = CyErr.Ok;
                    }
                    else
                    {
                        CyLinkedList<RegisterDelegate> list = new CyLinkedList<RegisterDelegate>();
                        list.AddLast((data, error) => { cb(new CyCompletedCommandStatus<CyPair<string, uint>, T>(tag, error, new CyPair<string, uint>(name, data))); });
                        m_cacheVars.GettingRegister[name] = list;

                        // Only the first pending name triggers a GetRegisters request, which
                        // returns every register. Names added while it is outstanding are answered
                        // from the same reply. For example, requesting "r0" then "r1" sends one
                        // request.
                        err = m_cacheVars.GettingRegister.Count == 1 ? m_backendVars.Backend.GetRegisters<string>(cbSync, null) : CyErr.Ok;
                        if (err.IsNotOk)
                        {
                            m_cacheVars.GettingRegister.Remove(name);
                        }
                    }
                }
            }

            return err;
        }

        #region CACHE

        /// <summary>
        /// Gets the address spaces.
        /// </summary>
        /// <value>The bounded address spaces.</value>
        public IEnumerable<CyAddressSpace> AddressSpaces
        {
            get
            {
                lock (m_backendLock)
                {
                    return (m_backendVars.Backend != null) ? m_backendVars.Backend.DeviceHardware.AddressSpaces : null;
                }
            }
        }

        /// <summary>
        /// Occurs on cache change.
        /// </summary>
        public event EventHandler<CyCacheChangedEventArgs<CyMemoryLocation>> OnCacheChanged
        {
            add
            {
                lock (m_cacheLock)
                {
                    m_cacheVars.MemoryCache.OnCacheChanged += value;
                }
            }
            remove
            {
                lock (m_cacheLock)
                {
                    m_cacheVars.MemoryCache.OnCacheChanged -= value;
                }
            }
        }

        /// <summary>
        /// Reads the cached memory.
        /// </summary>
        /// <typeparam name="T">client sent data</typeparam>
        /// <param name="addressSpace">memmory address</param>
        /// <param name="address">address inside the memory</param>
        /// <param name="size">size of the memory being queried.</param>
        /// <param name="cb">callback from the backend to signal the result of the request</param>
        /// <param name="tag">client sent data</param>
        /// <returns>status of the command.</returns>
        public CyErr ReadMemory<T>(CyAddressSpace addressSpace, ulong address, ulong size, CyCommandComplete<CyCachedMemory, T> cb, T tag)
        {
            lock (m_backendLock)
            {
                lock (m_cacheLock)
                {
                    // The cache decides whether to answer from stored data or read hardware
                    // through the adapter. The false argument is passed straight to the cache.
                    return m_cacheVars.MemoryCache.Read(new CyMemoryLocation(addressSpace, address, size), cb, false, tag);
                }
            }
        }

        /// <summary>
        /// Reads the cached memory without access to hardware.
        /// </summary>
        /// <param name="addressSpace">memmory address</param>
        /// <param name="address">address inside the memory</param>
        /// <param name="size">size of the memory being queried.</param>
        /// <param name="mem">cached data</param>
        /// <returns>status of the command.</returns>
        /// <remarks>will never request from hardware.</remarks>
        public CyErr ReadCachedMemory(CyAddressSpace addressSpace, ulong address, ulong size, out CyCachedMemory mem)
        {
            // Never touches hardware, so the backend lock is not needed. The result may be partial
            // or empty per the cache's own rules.
            lock (m_cacheLock)
            {
                mem = m_cacheVars.MemoryCache.ReadDirect(new CyMemoryLocation(addressSpace, address, size));
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Get the cache status for a region of memory.
        /// </summary>
        /// <param name="addressSpace">The address space.</param>
        /// <param name="address">The address.</param>
        /// <param name="size">The size.</param>
        /// <param name="status">get the status to the loction.</param>
        /// <returns>status of the command.</returns>
        public CyErr CachedMemoryStatus(CyAddressSpace addressSpace, ulong address, ulong size, out CyCacheRegionStatus status)
        {
            lock (m_cacheLock)
            {
                status = m_cacheVars.MemoryCache.LocationStatus(new CyMemoryLocation(addressSpace, address, size));
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Writes the memory.
        /// </summary>
        /// <typeparam name="T">client sent data</typeparam>
        /// <param name="addressSpace">memmory address</param>
        /// <param name="address">address inside the memory</param>
        /// <param name="data">data to set</param>
        /// <param name="cb">callback from the backend to signal the result of the request</param>
        /// <param name="tag">client sent data</param>
        /// <returns>status of the command.</returns>
        public CyErr WriteMemory<T>(CyAddressSpace addressSpace, ulong address, byte[] data, CyCommandComplete<CyCachedMemory, T> cb, T tag)
        {
            lock (m_backendLock)
            {
                lock (m_cacheLock)
                {
                    CyCallbackAssoc<CyCachedMemory, T> assoc = new CyCallbackAssoc<CyCachedMemory, T>(cb, tag);

                    // Writes go through the cache so that the stored copy stays consistent.
                    // WriteMemoryCallback then invalidates dependent variable and register caches.
                    return m_cacheVars.MemoryCache.Write(new CyCachedMemory(addressSpace, address, data), WriteMemoryCallback, assoc);
                }
            }
        }

        /// <summary>
        /// Reads the memory direct.
        /// </summary>
        /// <typeparam name="T">client sent data</typeparam>
        /// <param name="addressSpace">memmory address</param>
        /// <param name="address">address inside the memory</param>
        /// <param name="size">size of the memory being queried.</param>
        /// <param name="cb">callback from the backend to signal the result of the request</param>
        /// <param name="tag">client sent data</param>
        /// <returns>status of the command.</returns>
        public CyErr ReadMemoryDirect<T>(CyAddressSpace addressSpace, ulong address, ulong size, CyCommandComplete<CyReturnedMemory, T> cb, T tag)
        {
            // Bypasses the cache entirely. The cache is not updated with the result.
            lock (m_backendLock)
            {
                return m_backendVars.Backend.ReadMemory(cb, tag, addressSpace, address, size);
            }
        }

        /// <summary>
        /// Writes the memory direct.
        /// </summary>
        /// <typeparam name="T">client sent data</typeparam>
        /// <param name="addressSpace">memmory address</param>
        /// <param name="address">address inside the memory</param>
        /// <param name="data">data to set</param>
        /// <param name="cb">callback from the backend to signal the result of the request</param>
        /// <param name="tag">client sent data</param>
        /// <returns>status of the command.</returns>
        CyErr ICyMemoryProvider.WriteMemoryDirect<T>(CyAddressSpace addressSpace, ulong address, byte[] data, CyCommandComplete<CyReturnedMemory, T> cb, T tag)
        {
            lock (m_backendLock)
            {
                return m_backendVars.Backend.WriteMemory(cb, tag, addressSpace, address, data);
            }
        }
       
        /// <summary>
        /// Gets the program data.
        /// </summary>
        /// <param name="programData">The program data.</param>
        /// <returns>status of the command.</returns>
        internal CyErr GetProgramData(out CyProgramCode programData)
        {
            // The out value is set even when no session exists, in which case it is null.
            programData = m_programData;

            if (m_programData == null)
            {
                return new CyErr("No debug session");
            }

            return CyErr.Ok;
        }
        #endregion

        /// <summary>
        /// Gets the stack frame information.
        /// </summary>
        /// <typeparam name="T">user sent data</typeparam>
        /// <param name="cb">callback for when the use requsted data is available.</param>
        /// <param name="tag">user set data.</param>
        /// <returns>status of the command</returns>
        public CyErr GetStackFrameInfo<T>(CyCommandComplete<CyReturnedBreakPoint, T> cb, T tag)
        {
            lock (m_backendLock)
            {
                return m_backendVars.Backend.GetStackFrame(cb, tag);
            }
        }

        /// <summary>
        /// Evaluates the expression.
        /// </summary>
        /// <typeparam name="T">user sent data</typeparam>
        /// <param name="expr">The expr.</param>
        /// <param name="cb">callback for when the use requsted data is available.</param>
        /// <param name="tag">user set data.</param>
        /// <returns>status of the command</returns>
        public CyErr EvaluateExpression<T>(string expr, CyCommandComplete<CyReturnedData, T> cb, T tag)
        {
            CyErr err;

            lock (m_backendLock)
            {
                err = m_backendVars.Backend.EvaluateExpression(cb, tag, expr);
                // Any expression containing '=' may have modified target state, so variable
                // objects are refreshed. Comparisons such as "==" also trigger this.
                if (err.IsOk && expr.Contains("="))
                {
                    err = UpdateVariables();
                }

                return err;
            }
        }

        #region BREAKPOINTS
        /// <summary>
        /// Adds a breakpoint.
        /// </summary>
        /// <param name="bpt">The breakpoint.</param>
        /// <returns>status of the command</returns>
        public CyErr AddBreakpoint(CyBreakpoint bpt)
        {
            CyErr err;
            CyAutoDbgRunState runState;

            // Added before the send so that SetBreakpointComplete finds it in the list and keeps
            // the backend data instead of removing it.
            FinishBreakpointAdd(bpt);
            lock (m_backendLock)
            {
                runState = m_backendVars.RunStatus;
            }

            // Without an active session the breakpoint waits in the list. StartSession and Restart
            // send the whole list.
            err = ((runState != CyAutoDbgRunState.NOT_READY) && (runState != CyAutoDbgRunState.READY)) ?
                SendBreakpointToBackend(bpt) : CyErr.Ok;
            if (err.IsNotOk)
            {
                SetBreakpointComplete(new CyCompletedCommandStatus<CyReturnedBreakPoint, CyBreakpoint>(bpt, err, CyReturnedBreakPoint.DATA_ERROR));
            }

            // Always Ok, because send errors are already reported through SetBreakpointComplete.
            return CyErr.Ok;
        }

        /// <summary>
        /// Removes the breakpoint.
        /// </summary>
        /// <param name="bpt">The breakpoint.</param>
        /// <returns>status of the command</returns>
        public CyErr RemoveBreakpoint(CyBreakpoint bpt)
        {
            // The backend handle is captured first. It is needed to remove the target-side copy
            // after the local entry is gone.
            CyReturnedBreakPoint m = bpt.BackendData;
            CyErr err = CyErr.Ok;
            lock (m_cacheLock)
            {
                m_cacheVars.Breakpoints.Remove(bpt);
            }

            lock(m_backendLock)
            {
                FinishBreakpointRemove(bpt);
                // Only breakpoints the backend accepted have a handle to remove. DATA_ERROR and
                // null mean nothing exists on the target.
                if ((CyReturnedBreakPoint.DATA_ERROR != m) && (null != m) && (null != m_backendVars.Backend))
                {
                    // If the backend removal fails, RemoveBreakpointComplete re-adds the
                    // breakpoint locally.
                    err = m_backendVars.Backend.RemoveBreakpoint(RemoveBreakpointComplete, bpt, m.BackendTag);
                }
            }

            return err;
        }

        /// <summary>
        /// Updates the breakpoint hit count.
        /// </summary>
        /// <param name="bpt">The BPT.</param>
        /// <param name="hitCount">The hit count.</param>
        /// <returns>status of the command</returns>
        public CyErr UpdateBreakpointHitCount(CyBreakpoint bpt, uint hitCount)
        {
            CyErr err = CyErr.Ok;
            CyPair<CyBreakpoint, uint> args;
            object tag;

            lock (m_backendLock)
            {
                // With a live backend handle the change is sent, and local state is updated only
                // when the backend confirms. Otherwise the local copy is updated directly.
                if (CyReturnedBreakPoint.DATA_ERROR != bpt.BackendData && bpt.BackendData != null)
                {
                    args = new CyPair<CyBreakpoint, uint>(bpt, hitCount);
                    tag = bpt.BackendData.BackendTag;
                    err = m_backendVars.Backend.SetBreakpointHitCount(UpdateBreakpointComplete, args, tag, hitCount);
                }
                else
                {
                    err = FinishBreakpointUpdate(bpt, bpt.Condition, hitCount, bpt.Enabled);
                }

                return err;
            }
        }

        /// <summary>
        /// Updates the breakpoint condition.
        /// </summary>
        /// <param name="bpt">The BPT.</param>
        /// <param name="condition">The condition.</param>
        /// <returns>status of the command</returns>
        public CyErr UpdateBreakpointCondition(CyBreakpoint bpt, string condition)
        {
            CyErr err = CyErr.Ok;
            CyPair<CyBreakpoint, string> args;
            object tag;

            lock (m_backendLock)
            {
                if (CyReturnedBreakPoint.DATA_ERROR != bpt.BackendData && bpt.BackendData != null)
                {
                    args = new CyPair<CyBreakpoint, string>(bpt, condition);
                    tag = bpt.BackendData.BackendTag;
                    err = m_backendVars.Backend.SetBreakpointCondition(UpdateBreakpointComplete, args, tag, condition);
                }
                else
                {
                    err = FinishBreakpointUpdate(bpt, condition, bpt.HitCount, bpt.Enabled);
                }

                return err;
            }
        }

        /// <summary>
        /// Updates the breakpoint enabled.
        /// </summary>
        /// <param name="bpt">The breakpoint.</param>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <returns>status of the command</returns>
        public CyErr UpdateBreakpointEnabled(CyBreakpoint bpt, bool enabled)
        {
            CyErr err = CyErr.Ok;
            CyPair<CyBreakpoint, bool> args;
            object tag;
            
            lock (m_backendLock)
            {
                if (CyReturnedBreakPoint.DATA_ERROR != bpt.BackendData && bpt.BackendData != null)
                {
                    args = new CyPair<CyBreakpoint, bool>(bpt, enabled);
                    tag = bpt.BackendData.BackendTag;
                    err = m_backendVars.Backend.SetBreakpointEnable(UpdateBreakpointComplete, args, tag, enabled);
                }
                else
                {
                    err = FinishBreakpointUpdate(bpt, bpt.Condition, bpt.HitCount, enabled);
                }

                return err;
            }
        }

        /// <summary>
        /// Gets the breakpoint hit count.
        /// </summary>
        /// <param name="bpt">The breakpoint.</param>
        /// <returns>The breakpoint hit count.</returns>
        public uint GetBreakpointHitCount(CyBreakpoint bpt)
        {
            if (bpt.BackendData != null && bpt.BackendData != CyReturnedBreakPoint.DATA_ERROR)
            {
                lock (m_cacheLock)
                {
                    // Counts are keyed by the backend tag's string form, matching
                    // GetBreakpointListCallback. 0 is returned when there is no handle or the
                    // counts have not been fetched since the last stop.
                    if (m_cacheVars.BreakpointHitCounts != null && m_cacheVars.BreakpointHitCounts.ContainsKey(bpt.BackendData.BackendTag.ToString()))
                    {
                        return m_cacheVars.BreakpointHitCounts[bpt.BackendData.BackendTag.ToString()];
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Toggles all breakpoints.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public void BreakpointToggleAll(bool enable)
        {
            lock (m_backendLock)
            {
                lock (m_cacheLock)
                {
                    // UpdateBreakpointEnabled does not add or remove list entries, so iterating
                    // the live list here is stable.
                    foreach (CyBreakpoint bp in m_cacheVars.Breakpoints)
                    {
                        UpdateBreakpointEnabled(bp, enable);
                    }
                }
            }
        }

        /// <summary>
        /// Clears all breakpoints.
        /// </summary>
        /// <param name="prompt">if set to <c>true</c> [prompt].</param>
        public void ClearAllBreakpoints(bool prompt)
        {
            bool proceed;

            lock (m_backendLock)
            {
                // A confirmation is shown only when prompting is requested and the setting asks
                // for it. Otherwise clearing proceeds.
                proceed = (prompt && DebuggerSettings.DeleteAll) ?
                    ((CyStsMsgDisp.CyDialogResult.YES == dbg.ConfirmDeleteAllBreakpoints(m_backendVars.MessageMgr))) : true;

                if (proceed)
                {

                    lock (m_cacheLock)
                    {
                        // Indexing element 0 until empty, because each RemoveBreakpoint removes
                        // that element from the list being drained.
                        while (m_cacheVars.Breakpoints.Count > 0)
                        {
                            RemoveBreakpoint(m_cacheVars.Breakpoints[0]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Toggles a breakpoint.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="line">The line.</param>
        /// <param name="temp">if set to <c>true</c> [temp].</param>
        public void ToggleBreakpoint(string file, int line, bool temp)
        {
            bool shiftedExists;
            // A breakpoint matched through its shifted backend line is included, so toggling on
            // the shifted location removes it.
            CyLinkedList<CyBreakpoint> c = FindBreakpoints(file, line, true, out shiftedExists);

            if (c.Count > 0)
            {
                foreach (CyBreakpoint b in c)
                {
                    RemoveBreakpoint(b);
                }
            }
            else if (!shiftedExists) // do not add new debug point on an address which has disabled debug point.
            {
                AddBreakpoint(new CyFileLineBreakpoint(file, line, temp, 0, string.Empty));
            }
        }
        #endregion

        /// <summary>
        /// Parses the memory address.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="addr">The out address.</param>
        /// <returns>if the parsing was successful.</returns>
        public bool ParseMemoryAddress(string text, out ulong addr)
        {
            text = text.Trim();

            if (text.Length > 2 && text[0] == '0' && (text[1] == 'x' || text[1] == 'X'))
            {
                text = text.Substring(2);
                if (text.Contains(" "))
                {
                    text = text.Substring(0, text.IndexOf(' '));
                }

                return ulong.TryParse(text, global::System.Globalization.NumberStyles.HexNumber, null, out addr);
            }

            return ulong.TryParse(text, global::System.Globalization.NumberStyles.AllowLeadingWhite | global::System.Globalization.NumberStyles.AllowTrailingWhite, null, out addr);
        }

        /// <summary>
        /// Determines whether [is valid extension].
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>whether file has valid extension, returns false if extension is invalid or path is null</returns>
        public bool ValidExtension(string path)
        {
            bool isValidExtension = false;
            if (!String.IsNullOrEmpty(path) && path.Contains("."))
            {
                var ext = path.Substring(path.LastIndexOf('.'));
                switch (ext.ToLower())
                {
                     case ".a51":
                     case ".c":
                     case ".cpp":
                     case ".h":
                     case ".s":
                     case ".asm":
                     case ".src":
                        isValidExtension = true;
                        break;
                }
            }
 
            return isValidExtension;
        }

        /// <summary>
        /// Check if breakpoint appears in a valid source file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>whether the breakpoint is inside a file recognized as a source file</returns>
        public bool IsSourceFile(string path)
        {
            if (m_programData == null)
            {
                return false;
            }

            if (!ValidExtension(path))
            {
                return false;
            }

            string baseDir = GarneZaPlugin.GetAppPlugin().ProjectData.ProjectDir;
            string fullpath = ToFullPath(path, baseDir);

            foreach (string src in m_programData.GetSourceFiles())
            {
                string fullsrc = ToFullPath(src, baseDir);
                if (CyPathUtil.ArePathsTheSame(fullpath, fullsrc))
                {
                    return true;
                }
            }

            return false;
        }

        private static string ToFullPath(string path, string baseDir)
        {
            string fullpath;

            // Falls back to the input path when combining or resolving fails, so comparison still
            // proceeds on the raw text.
            return (CyBasicPath.Combine(baseDir, path, out fullpath).IsOk && CyBasicPath.GetFullPath(fullpath, out fullpath).IsOk) ? fullpath : path;
        }

        /// <summary>
        /// Determines whether specified str is an expression.
        /// </summary>
        /// <param name="str">string to check</param>
        /// <returns>whether string is an expression</returns>
        /// <remarks>could include functions other expression parsers flag as not an expression</remarks>
        public bool IsExpression(string str)
        {
            CyCParserResult parserInfo;
            CyCVarMgrVisitor v;
            bool b = false;

            if (str.Length > 1 && str[0] == '\"' && str[str.Length - 1] == '\"')
            {
                str = str.Substring(1, str.Length - 2);
            }

            // The shared parser instance is used under the cache lock.
            lock (m_cacheLock)
            {
                parserInfo = m_cacheVars.Parser.ParseExpr(str);
            }

            if (parserInfo.ErrorCount == 0)
            {
                v = new CyCVarMgrVisitor();
                parserInfo.ParseTree.Accept(v);
                b = v.ReadOnly;
            }

            return b;
        }

        /// <summary>
        /// Generics the command.
        /// </summary>
        /// <typeparam name="T">user sent data</typeparam>
        /// <param name="command">The command string.</param>
        /// <param name="cb">callback for when the use requsted data is available.</param>
        /// <param name="tag">user set data.</param>
        /// <returns>status of the command</returns>
        public CyErr GenericBackendCommand<T>(string command, CyCommandComplete<CyReturnedData, T> cb, T tag)
        {
            lock (m_backendLock)
            {
                return m_backendVars.Backend.GenericCommand<T>(cb, tag, command);
            }
        }

        /// <summary>
        /// Targets the stopped.
        /// </summary>
        /// <param name="bpt">The breakpoint.</param>
        internal void TargetStopped(CyReturnedBreakPoint bpt)
        {
            CyBreakpoint b = null;
            ulong offset;
            List<CyBreakpoint> temps;
            lock (m_backendLock)
            {
                if (!m_backendVars.RunSent)
                {
                    lock (m_cacheLock)
                    {
                        // Approved by default. A matching breakpoint with a filter withholds
                        // approval until its filter answers, and NotifyTargetStoppedIfComplete
                        // will not report HALTED before then.
                        m_cacheVars.BreakpointTriggerApproved = true;
                        foreach (CyBreakpoint bp in m_cacheVars.Breakpoints)
                        {
                            if (bp.BreakpointFilter != null &&
                                bp.BackendData != null &&
                                bp.BackendData.BackendTag != null &&
                                bp.BackendData.BackendTag.Equals(bpt.BackendTag))
                            {
                                m_cacheVars.BreakpointTriggerApproved = false;
                                b = bp;
                            }
                        }
                    }

                    // Intermediate stop of a multi-level step out. The target is marked halted so
                    // the next step-out is allowed, and the data fetch is skipped.
                    if (m_backendVars.StepOutLevels > 0 && bpt.Reason == CyBreakReason.FUNCTION_FINISHED)
                    {
                        m_backendVars.RunStatus = CyAutoDbgRunState.HALTED;
                        StepOut(m_backendVars.StepOutLevels);
                        return;
                    }

                    lock (m_cacheLock)
                    {
                        // The stack and locals go stale on every stop. Globals and the register
                        // list are kept unless a step cleared them.
                        ClearData(true, false);
                        m_cacheVars.StoppedLocation = bpt;
                        if (m_cacheVars.Globals == null)
                        {
                            m_backendVars.Backend.GetGlobals<CyReturnedBreakPoint>(GetGlobalsCallback, bpt);
                        }

                        if (m_cacheVars.Registers == null)
                        {
                            m_backendVars.Backend.GetRegisters<CyReturnedBreakPoint>(GetRegistersCallback, bpt);
                        }

                        // Temporary breakpoints are matched by the code-space debugger offset plus
                        // the stop address. For example, offset 0x1000 and address 0x20 match
                        // backend address 0x1020.
                        offset = m_backendVars.Backend.DeviceHardware.CodeSpace.First.DebuggerAddress;
                        temps = new List<CyBreakpoint>();
                        foreach (CyBreakpoint ts in m_cacheVars.Breakpoints)
                        {
                            if (ts.BackendData != null && ts.Temporary)
                            {
                                if ((bpt.Address + offset) == ts.BackendData.Address)
                                {
                                    temps.Add(ts);
                                }
                            }
                        }

                        // Removal is done after the scan so the list is not changed while it is
                        // enumerated.
                        foreach (CyBreakpoint bp in temps)
                        {
                            RemoveBreakpoint(bp);
                        }

                        LogWriter.WriteLine(string.Format(
                            "{0} {1} {2} ", bpt.FileName, bpt.LineNumber, bpt.Address));
                    }

                    // Four results must all arrive before HALTED is raised: the breakpoint list,
                    // call stack, locals, plus globals and registers when they are refetched. Each
                    // callback calls NotifyTargetStoppedIfComplete.
                    m_backendVars.Backend.GetBreakpointList<CyReturnedBreakPoint>(GetBreakpointListCallback, bpt);
                    m_backendVars.Backend.GetCallStack<CyReturnedBreakPoint>(GetCallStackCallback, bpt);
                    m_backendVars.Backend.GetLocals<CyReturnedBreakPoint>(GetLocalsCallback, bpt);
                }
            }

            // The filter runs outside the locks because its answer can call back into Continue or
            // the notification path.
            if (b != null)
            {
                b.BreakpointFilter.ShouldBreakpointTrigger(
                    GarneZaPlugin.GetAppPlugin().DebuggerProvider,
                    b,
                    new CyBreakpointTriggerCallback(this.BreakpointTriggerCallback));
            }
        }

        private void BreakpointTriggerCallback(ICyBreakpoint bpt, bool trigger)
        {
            // Approval completes the halted check. Rejection resumes the target silently, and
            // RunStatus is set to HALTED first.
            if (trigger)
            {
                lock (m_cacheLock)
                {
                    m_cacheVars.BreakpointTriggerApproved = true;
                }

                NotifyTargetStoppedIfComplete(null);
            }
            else
            {
                lock (m_backendLock)
                {
                    m_backendVars.RunStatus = CyAutoDbgRunState.HALTED;
                    Continue();
                }
            }
        }

        /// <summary>
        /// Sessions the terminated.
        /// </summary>
        internal void SessionTerminated()
        {
            m_backendVars.RunStatus = CyAutoDbgRunState.READY;

            NotifySessionTerminated();
        }

        /// <summary>
        /// Runs the command complete.
        /// </summary>
        /// <param name="status">The status.</param>
        internal void RunCommandComplete(CyCompletedCommandStatus<bool> status)
        {
            ZalroVioStateEventArgs args;

            // Runs both as the backend completion and, for failures, re-posted to the UI thread.
            lock (m_backendLock)
            {
                if (status.IsOK)
                {
                    m_backendVars.RunStatus = CyAutoDbgRunState.RUNNING;
                    m_backendVars.RunSent = false;

                    // Tag is true for step-type commands. A step drops globals and registers too,
                    // so they are refetched at the next stop.
                    if (status.Tag) /* if step */
                    {
                        ClearData(true, true);
                    }

                    lock(m_cacheLock)
                    {
                        m_cacheVars.StoppedLocation = null;
                    }

                    args = status.Tag ? new ZalroVioStateEventArgs(ZalroVioState.STEP_STARTED) : new ZalroVioStateEventArgs(ZalroVioState.RUNNING);

                    CyBasic.RaiseEvent(m_onDebugStateChanged, this, args);
                }
                else
                {
                    // The failure path shows a message box, so it is moved to the synchronizer
                    // thread before doing anything else.
                    if (m_synchronizer.InvokeRequired)
                    {
                        m_synchronizer.AsyncInvoke(new CyCommandComplete<bool>(this.RunCommandComplete), status);
                    }
                    else
                    {
                        m_backendVars.RunSent = false;
                        // A failed first run of a new session ends the session. Failures during an
                        // ongoing session only report the message.
                        if (m_backendVars.RunStatus == CyAutoDbgRunState.LOADED)
                        {
                            StopSession();
                        }

                        dbg.RunRequestFailed(m_backendVars.MessageMgr, status.Error.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Stops the command complete.
        /// </summary>
        /// <param name="status">The status.</param>
        private void StopCommandComplete(CyCompletedCommandStatus<object> status)
        {
            NotifySessionTerminated();
        }

        #region CALLBACK IMPLEMENTATIONS
        /// <summary>
        /// Reports HALTED once every post-stop fetch has landed and any breakpoint filter has
        /// approved. Each fetch callback calls this, and only the call that completes the set
        /// raises the event.
        /// </summary>
        private void NotifyTargetStoppedIfComplete(CyReturnedBreakPoint bpt)
        {
            bool stopped = false;

            ZalroVio.SuppressUnused(bpt);

            lock (m_backendLock)
            {
                lock (m_cacheLock)
                {
                    if (m_cacheVars.Globals != null &&
                        m_cacheVars.Registers != null &&
                        m_cacheVars.Locals != null &&
                        m_cacheVars.Stack != null &&
                        m_cacheVars.BreakpointHitCounts != null &&
                        m_cacheVars.BreakpointTriggerApproved)
                    {
                        m_backendVars.RunStatus = CyAutoDbgRunState.HALTED;
                        // Refreshes variable objects as part of each completed halt, marking any
                        // changed ones stale.
                        UpdateVariables();
                        stopped = true;
                    }
                }
            }

            if (stopped)
            {
                CyBasic.RaiseEvent(m_onDebugStateChanged, this, new ZalroVioStateEventArgs(ZalroVioState.HALTED));
            }
        }

        private void NotifySessionTerminated()
        {
            CyBreakpoint bpt;
            int i;

            lock (m_backendLock)
            {
                lock (m_cacheLock)
                {
                    m_backendVars.RunStatus = CyAutoDbgRunState.READY;
                    ClearData(true, true);

                    // Backend handles are gone with the session. They are cleared so the next
                    // StartSession sends every breakpoint fresh.
                    for (i = m_cacheVars.Breakpoints.Count - 1; i >= 0; i--)
                    {
                        bpt = m_cacheVars.Breakpoints[i];
                        bpt.BackendData = null;
                        CyBasic.RaiseEvent(m_onBreakpointChanged, this, new CyBreakpointEventArgs(bpt, CyBreakpointChangeType.MODIFIED));
                    }
                }

                // Matches the subscription made in StartSession.
                m_backendVars.Backend.OnLogChanged -= this.HandleLogChanged;

                CyBasic.RaiseEvent(m_onDebugStateChanged, this, new ZalroVioStateEventArgs(ZalroVioState.SESSION_ENDED));
            }
        }

        private void HandleLogChanged(object sender, CyLogChangedEventArgs args)
        {
            CyBasic.RaiseEvent(m_onLogChanged, this, args);
        }

        #region EXPRESSION EVALUATION CALLBACK
        private void EvaluateExpressionCallback(CyCompletedCommandStatus<CyReturnedData, string> st)
        {
            // Results that arrive after the target left HALTED are dropped. ClearData has already
            // failed those waiters.
            lock (m_backendLock)
            {
                if (m_backendVars.RunStatus == CyAutoDbgRunState.HALTED)
                {
                    lock (m_cacheLock)
                    {
                        CyReturnedVariable var = null;
                        if (st.IsOK)
                        {
                            CyVariableType vt = new CyVariableType(string.Empty, CyVariableType.BaseType.OTHER);
                            // Expression results are wrapped as a variable of type OTHER and are
                            // not stored in the Variables cache, so each evaluation queries again.
                            var = new CyReturnedVariable(st.Tag, st.Tag, vt, st.Data.Data, new CyReturnedVariableType[0], false, null, 4);
                        }

                        foreach (InvokeDelegate<CyReturnedVariable> d in m_cacheVars.GettingVariable[st.Tag])
                        {
                            d(var, st.Error);
                        }

                        m_cacheVars.GettingVariable.Remove(st.Tag);
                    }
                }
            }
        }
        #endregion

        #region VARIABLE CALLBACK METHODS

        private void GetVariableDataCallback(CyCompletedCommandStatus<CyReturnedVariable, string> st)
        {
            lock (m_backendLock)
            {
                if (m_backendVars.RunStatus == CyAutoDbgRunState.HALTED)
                {
                    lock (m_cacheLock)
                    {
                        // Remove then Add replaces any stale entry under the same name.
                        if (st.IsOK)
                        {
                            m_cacheVars.Variables.Remove(st.Tag);
                            m_cacheVars.Variables.Add(st.Tag, st.Data);
                        }

                        if (m_cacheVars.GettingVariable.ContainsKey(st.Tag))
                        {
                            foreach (InvokeDelegate<CyReturnedVariable> d in m_cacheVars.GettingVariable[st.Tag])
                            {
                                d(st.Data, st.Error);
                            }

                            m_cacheVars.GettingVariable.Remove(st.Tag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Post-stop register fetch. It is accepted only while the stop is being processed, that is
        /// RUNNING or BEING_DEBUGGED before HALTED is set.
        /// </summary>
        private void GetRegistersCallback(CyCompletedCommandStatus<CyReturnedRegisters, CyReturnedBreakPoint> st)
        {
            lock (m_backendLock)
            {
                if (!m_backendVars.RunSent)
                {
                    lock (m_cacheLock)
                    {
                        if (st.IsOK && 
                            (m_backendVars.RunStatus == CyAutoDbgRunState.RUNNING || m_backendVars.RunStatus == CyAutoDbgRunState.LOADED))
                        {
                            m_cacheVars.Registers = new CyRegister[st.Data.Registers.Length];
                            for (int i = 0; i < m_cacheVars.Registers.Length; i++)
                            {
                                m_cacheVars.Registers[i] = st.Data.Registers[i].First;
                                foreach (CyRegister reg in m_backendVars.Backend.DeviceHardware.GeneralRegisters)
                                {
                                    // The hardware description's register object is preferred over
                                    // the backend's, so address and size come from the device
                                    // definition.
                                    if (reg.Name == st.Data.Registers[i].First.Name)
                                    {
                                        m_cacheVars.Registers[i] = reg;
                                    }
                                }                                
                                // Add expects RegisterData to have been cleared when the stop
                                // began. ClearData(true, …) does that.
                                m_cacheVars.RegisterData.Add(m_cacheVars.Registers[i].Name, st.Data.Registers[i].Second);
                            }
                        }
                        else
                        {
                            // An empty array rather than null still counts as "fetched", so the
                            // halt can complete after a failure.
                            m_cacheVars.Registers = new CyRegister[0];
                        }

                        NotifyTargetStoppedIfComplete(st.Tag);
                    }
                }
            }
        }

        /// <summary>
        /// Serves on-demand register reads while halted. Every queued name is answered from the one
        /// reply.
        /// </summary>
        private void GetRegistersCallback2(CyCompletedCommandStatus<CyReturnedRegisters, string> st)
        {
            lock (m_backendLock)
            {
                if (m_backendVars.RunStatus == CyAutoDbgRunState.HALTED)
                {
                    lock (m_cacheLock)
                    {
                        if (st.IsOK)
                        {
                            foreach (CyPair<CyRegister, uint> rv in st.Data.Registers)
                            {
                                m_cacheVars.RegisterData[rv.First.Name] = rv.Second;
                            }
                        }

                        foreach (string name in m_cacheVars.GettingRegister.Keys)
                        {
                            foreach (RegisterDelegate d in m_cacheVars.GettingRegister[name])
                            {
                                // A failed fetch, or a name the backend does not report, is
                                // answered with 0 and an error.
                                if (st.IsOK && m_cacheVars.RegisterData.ContainsKey(name))
                                {
                                    d(m_cacheVars.RegisterData[name], st.Error);
                                }
                                else
                                {
                                    d(0, st.IsOK ? new CyErr("Register not found") : st.Error);
                                }
                            }
                        }

                        m_cacheVars.GettingRegister.Clear();
                    }
                }
            }
        }
        private void GetGlobalsCallback(CyCompletedCommandStatus<CyReturnedVariableList, CyReturnedBreakPoint> st)
        {
            lock (m_backendLock)
            {
                if (!m_backendVars.RunSent)
                {
                    lock (m_cacheLock)
                    {
                        if (st.IsOK && 
                            (m_backendVars.RunStatus == CyAutoDbgRunState.RUNNING || m_backendVars.RunStatus == CyAutoDbgRunState.LOADED))
                        {
                            m_cacheVars.Globals = st.Data.Variables;
                        }
                        else
                        {
                            m_cacheVars.Globals = new string[0];
                        }

                        NotifyTargetStoppedIfComplete(st.Tag);
                    }
                }
            }
        }

        private void GetLocalsCallback(CyCompletedCommandStatus<CyReturnedVariableList, CyReturnedBreakPoint> st)
        {
            lock (m_backendLock)
            {
                if (!m_backendVars.RunSent)
                {
                    lock (m_cacheLock)
                    {
                        if (st.IsOK && 
                            (m_backendVars.RunStatus == CyAutoDbgRunState.RUNNING || m_backendVars.RunStatus == CyAutoDbgRunState.LOADED))
                        {
                            m_cacheVars.Locals = st.Data.Variables;
                        }
                        else
                        {
                            m_cacheVars.Locals = new string[0];
                        }

                        NotifyTargetStoppedIfComplete(st.Tag);
                    }
                }
            }
        }

        private void GetLocalsCallback2(CyCompletedCommandStatus<CyReturnedVariableList, object> st)
        {
            lock (m_backendLock)
            {
                if (!m_backendVars.RunSent)
                {
                    lock (m_cacheLock)
                    {
                        if (m_backendVars.RunStatus == CyAutoDbgRunState.HALTED && st.IsOK)
                        {
                            m_cacheVars.Locals = st.Data.Variables;
                        }
                        else
                        {
                            m_cacheVars.Locals = new string[0];
                        }
                    }

                    // Signals that the selected frame's locals are ready after a SetStackFrame.
                    CyBasic.RaiseEvent(m_onStackLevelChanged, this, null);
                }
            }
        }

        private void GetCallStackCallback(CyCompletedCommandStatus<CyReturnedCallStack, CyReturnedBreakPoint> st)
        {
            lock (m_backendLock)
            {
                if (!m_backendVars.RunSent)
                {
                    lock (m_cacheLock)
                    {
                        if (st.Data != null &&
                            (m_backendVars.RunStatus == CyAutoDbgRunState.RUNNING || m_backendVars.RunStatus == CyAutoDbgRunState.LOADED))
                        {
                            m_cacheVars.Stack = st.Data.CallStack;
                        }
                        else
                        {
                            m_cacheVars.Stack = CyCallStack.EMPTY;
                        }

                        NotifyTargetStoppedIfComplete(st.Tag);
                    }
                }
            }
        }

        private void GetBreakpointListCallback(CyCompletedCommandStatus<CyReturnedBreakpointInfo, CyReturnedBreakPoint> st)
        {
            bool found;

            lock (m_backendLock)
            {
                if (!m_backendVars.RunSent)
                {
                    lock (m_cacheLock)
                    {
                        // Recreated on every stop. A failed fetch leaves it empty but non-null, so
                        // the halt can still complete.
                        m_cacheVars.BreakpointHitCounts = new CyDictionary<string, uint>(); 
                        if (st.IsOK)
                        {
                            if (m_backendVars.RunStatus == CyAutoDbgRunState.RUNNING || m_backendVars.RunStatus == CyAutoDbgRunState.LOADED)
                            {
                                foreach (CyBreakpointHitInfo bp in st.Data.BreakpointHitInfo)
                                {
                                    m_cacheVars.BreakpointHitCounts.Add(bp.BackendTag.ToString(), bp.HitTimes);
                                }
                            }
                        }

                        // check for enabled breakpoints and disable those which not appear on backend's breakpoint list.
                        foreach(CyBreakpoint bp in m_cacheVars.Breakpoints)
                        {
                            if (bp.BackendData != null && bp.BackendData != CyReturnedBreakPoint.DATA_ERROR)
                            {
                                found = false;
                                foreach(KeyValuePair<string, uint> kvp in m_cacheVars.BreakpointHitCounts)
                                {
                                    if (kvp.Key == bp.BackendData.BackendTag.ToString())
                                    {
                                        found = true;
                                    }
                                }

                                // A breakpoint with a backend handle that is missing from the
                                // backend's list has been dropped by the target. It is marked
                                // failed and disabled, and the message is shown on the UI thread.
                                if (!found)
                                {
                                    bp.BackendData = CyReturnedBreakPoint.DATA_ERROR;
                                    bp.Enabled = false;
                                    m_synchronizer.AsyncInvoke(new DisplayMessage(ShowWptMessage), bp.Location);
                                }
                            }
                        }

                        NotifyTargetStoppedIfComplete(st.Tag);
                    }
                }
            }
        }
                
        #endregion

        private void AssignVariableCallback<T>(CyCompletedCommandStatus<CyReturnedVariableList, CyCallbackAssoc<CyReturnedVariableList, T>> st)
        {
            CyCompletedCommandStatus<CyReturnedVariableList, T> cbData;
            lock (m_backendLock)
            {
                // Results that arrive after the target left HALTED are discarded. The caller's
                // error callback is not called in that case.
                if (m_backendVars.RunStatus == CyAutoDbgRunState.HALTED)
                {
                    if (st.IsOK)
                    {
                        UpdateVariableCallback(st);
                    }
                    else
                    {
                        cbData = new CyCompletedCommandStatus<CyReturnedVariableList, T>(st.Tag.ClientData, st.Error, null);
                        st.Tag.Callback(cbData);
                    }
                }
            }
        }

        private void NoResultCallback(CyCompletedCommandStatus<bool> st)
        {
        }

        /// <summary>
        /// Invalidates cached values for changed variable objects. Numeric names that are not
        /// variables are taken as register indexes, and the matching memory cache and register
        /// values are dropped before listeners are told.
        /// </summary>
        private void UpdateVariableCallback<T>(CyCompletedCommandStatus<CyReturnedVariableList, T> st)
        {
            List<CyMemoryLocation> locs;
            CyMemoryLocation loc;
            ZalroVioAddress addr;
            int reg;
            CyRegister r;
            CyReturnedVariable retVar;
            
            lock (m_backendLock)
            {
                lock (m_cacheLock)
                {
                    if (st.IsOK && m_backendVars.RunStatus == CyAutoDbgRunState.HALTED && st.Data.Variables.Length > 0)
                    {
                        locs = new List<CyMemoryLocation>();
                        foreach (string s in st.Data.Variables)
                        {
                            if (m_cacheVars.Variables.ContainsKey(s))
                            {
                                retVar = m_cacheVars.Variables[s];
                                // Clearing Value makes GetVariableData query the backend again,
                                // since an empty value is treated as absent.
                                retVar.Value = string.Empty;
                                if (retVar.Address != null)
                                {
                                    loc = new CyMemoryLocation(retVar.Address, (ulong)retVar.Size);
                                    m_cacheVars.MemoryCache.Remove(loc);
                                    locs.Add(loc);
                                }
                            }
                            else if (CyBasic.ParseIntegerStrict(s, out reg) && reg < Registers.Length)
                            {
                                r = Registers[reg];
                                m_backendVars.Backend.DeviceHardware.CreateAddressFromHardware(r.Address, out addr);
                                loc = new CyMemoryLocation(addr, r.Size);
                                m_cacheVars.MemoryCache.Remove(loc);
                                m_cacheVars.RegisterData.Remove(r.Name);
                                locs.Add(loc);
                            }
                        }

                        CyBasic.RaiseEvent(m_onMemoryChanged, this, new CyChangedMemoryEventArgs(locs));
                    }
                }
            }
        }

        private void SetStackFrameCallback(CyCompletedCommandStatus<CyCallbackAssoc<int>> st)
        {
            CyCompletedCommandStatus<int> cb;

            lock (m_backendLock)
            {
                if (st.IsOK && m_backendVars.RunStatus == CyAutoDbgRunState.HALTED)
                {
                    lock (m_cacheLock)
                    {
                        // A frame change invalidates locals and variable objects but keeps the
                        // stack, globals and memory.
                        ClearData(false, false);

                        m_cacheVars.StackLevel = st.Tag.ClientData;
                        m_backendVars.Backend.GetLocals<object>(GetLocalsCallback2, null);
                    }
                }
                else
                {
                    cb = new CyCompletedCommandStatus<int>(st.Tag.ClientData, st.Error);
                    st.Tag.Callback(cb);
                }
            }
        }
        #endregion

        /// <summary>
        /// Writes the memory callback.
        /// </summary>
        /// <typeparam name="T">client sent data</typeparam>
        /// <param name="st">The st.</param>
        private void WriteMemoryCallback<T>(CyCompletedCommandStatus<CyCachedMemory, CyCallbackAssoc<CyCachedMemory, T>> st)
        {
            uint varAddr, memStart, memEnd;
            
            lock (m_backendLock)
            {
                // Computed in 32 bits. For example, space base 0x20000000 plus start 0x10 with
                // size 4 gives the range 0x20000010 to 0x20000014.
                memStart = (uint)st.Data.Location.Space.HardwareAddress + (uint)st.Data.Location.Start;
                memEnd = (uint)(memStart + st.Data.Location.Size);

                lock (m_cacheLock)
                {
                    foreach (CyReturnedVariable rv in m_cacheVars.Variables.Values)
                    {
                        varAddr = (rv.Address != null) ? rv.Address.HardwareAddress : 0;
                        // Variables are invalidated when the written range's start or end falls
                        // within them, or when the written range covers them.
                        if ((varAddr <= memStart) && ((varAddr + rv.Size) >= memStart) ||
                            (varAddr <= memEnd) && ((varAddr + rv.Size) >= memEnd) ||
                            (memStart <= varAddr) && (memEnd >= (varAddr + rv.Size)))
                        {
                            rv.Value = string.Empty;
                        }
                    }

                    foreach (CyRegister reg in Registers)
                    {
                        // Registers overlapping the half-open written range lose their cached
                        // value.
                        if (reg.Address < memEnd && (reg.Address + reg.Size) > memStart)
                        {
                            m_cacheVars.RegisterData.Remove(reg.Name);
                        }
                    }
                }

                // The user callback runs before listeners hear about the change, and both run
                // under the backend lock.
                st.Tag.Callback(new CyCompletedCommandStatus<CyCachedMemory, T>(st.Tag.ClientData, st.Error, st.Data));
                CyBasic.RaiseEvent(m_onMemoryChanged, this, new CyChangedMemoryEventArgs(new CyMemoryLocation[] { st.Data.Location }));
            }
        }

        /// <summary>
        /// Sends the breakpoints to backend.
        /// </summary>
        private void SendBreakpointsToBackend()
        {
            // if set in main loop (waiting for stack) then clear out breakpoints which no longer exist.
            CyErr err;
            CyBreakpointList c;
            lock (m_cacheLock)
            {
                // A snapshot is taken because sending may cause completions that modify the list.
                c = (CyBreakpointList)m_cacheVars.Breakpoints.Clone();
            }

            foreach (CyBreakpoint b in c)
            {
                if (b.BreakpointFilter != null)
                {
                    // Filters are reset so that per-session filter state does not carry over.
                    b.BreakpointFilter.ResetState();
                }

                err = SendBreakpointToBackend(b);

                // Error state
                if (err.IsNotOk)
                {
                    b.BackendData = CyReturnedBreakPoint.DATA_ERROR;
                    lock(m_backendLock)
                    {
                        m_backendVars.MessageMgr.WriteLine(string.Format(zalroviomsg.backendwrapper_breakpoint_err,
                            b.Location, err.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Sends the breakpoint value to backend.
        /// </summary>
        /// <param name="bpt">The breakpoint.</param>
        /// <returns>status of the command</returns>
        private CyErr SendBreakpointToBackend(CyBreakpoint bpt)
        {
            CyErr err = CyErr.Ok;
            // Dispatch by concrete type selects the matching backend overload. Unknown types are
            // reported as errors.
            if (bpt is CyFileLineBreakpoint)
            {
                err = m_backendVars.Backend.SetBreakpoint(
                    SetBreakpointComplete, bpt, (CyFileLineBreakpoint)bpt);
            }
            else if (bpt is CyFunctionBreakpoint)
            {
                err = m_backendVars.Backend.SetBreakpoint(
                    SetBreakpointComplete, bpt, (CyFunctionBreakpoint)bpt);
            }
            else if (bpt is CyAddressBreakpoint)
            {
                err = m_backendVars.Backend.SetBreakpoint(
                    SetBreakpointComplete, bpt, (CyAddressBreakpoint)bpt);
            }
            else if (bpt is CyWatchpoint)
            {
                err = m_backendVars.Backend.SetBreakpoint(
                    SetBreakpointComplete, bpt, (CyWatchpoint)bpt);
            }
            else if (bpt is CyMemoryWatchpoint)
            {
                err = m_backendVars.Backend.SetBreakpoint(
                    SetBreakpointComplete, bpt, (CyMemoryWatchpoint)bpt);
            }
            else
            {
                err = new CyErr("Unknown breakpoint type");
            }

            return err;
        }

        /// <summary>
        /// Finishes the breakpoint add.
        /// </summary>
        /// <param name="bpt">The breakpoint.</param>
        private void FinishBreakpointAdd(CyBreakpoint bpt)
        {
            string fileName;
            // Watchers are created only for existing files. A breakpoint in a missing file is
            // added disabled.
            lock (m_cacheLock)
            {
                m_cacheVars.Breakpoints.Add(bpt);
                if (bpt is CyFileLineBreakpoint)
                {
                    fileName = ((CyFileLineBreakpoint)bpt).Filename;
                    if (!m_cacheVars.BptFileWatchers.ContainsKey(fileName))
                    {
                        if (File.Exists(fileName))
                        {
                            FileSystemWatcher watcher = new FileSystemWatcher(Path.GetDirectoryName(fileName));

                            m_cacheVars.BptFileWatchers.Add(fileName, watcher);
                            watcher.EnableRaisingEvents = true;
                            watcher.IncludeSubdirectories = false;
                            // Filters to the file name after the last backslash, so only that
                            // file's events are reported.
                            watcher.Filter = fileName.Substring(fileName.LastIndexOf('\\') + 1);
                            watcher.Deleted += HandleFileDeleted;
                        }
                        else
                        {
                            bpt.Enabled = false;
                        }
                    }
                }
            }

            CyBasic.RaiseEvent(m_onBreakpointChanged, this, new CyBreakpointEventArgs(bpt, CyBreakpointChangeType.CREATED));
        }

        /// <summary>
        /// Finishes the breakpoint remove.
        /// </summary>
        /// <param name="bpt">The breakpoint.</param>
        /// <returns>status of the command</returns>
        private CyErr FinishBreakpointRemove(CyBreakpoint bpt)
        {
            string fileName;
            bool delWatcher;
            if (bpt is CyFileLineBreakpoint)
            {
                fileName = ((CyFileLineBreakpoint)bpt).Filename;
                lock (m_cacheLock)
                {
                    delWatcher = true;
                    // The watcher is kept while any other file-line breakpoint, compared
                    // case-insensitively by path, still uses the file. The breakpoint being
                    // removed is already out of the list.
                    foreach (CyBreakpoint b in m_cacheVars.Breakpoints)
                    {
                        if (b is CyFileLineBreakpoint)
                        {
                            delWatcher &= !(String.Compare(fileName, ((CyFileLineBreakpoint)b).Filename, true) == 0);
                        }
                    }

                    if (delWatcher && m_cacheVars.BptFileWatchers.ContainsKey(fileName))
                    {
                        m_cacheVars.BptFileWatchers[fileName].Dispose();
                        m_cacheVars.BptFileWatchers.Remove(fileName);
                    }
                }
            }

            CyBasic.RaiseEvent(m_onBreakpointChanged, this, new CyBreakpointEventArgs(bpt, CyBreakpointChangeType.REMOVED));

            return CyErr.Ok;
        }

        /// <summary>
        /// Finishes the breakpoint update.
        /// </summary>
        /// <param name="bpt">The breakpoint.</param>
        /// <param name="condition">The condition.</param>
        /// <param name="hitCount">The hit count.</param>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        /// <returns>status of the command</returns>
        private CyErr FinishBreakpointUpdate(CyBreakpoint bpt, string condition, uint hitCount, bool enabled)
        {
            lock (m_backendLock)
            {
                lock (m_cacheLock)
                {
                    bpt.Condition = condition;
                    bpt.HitCount = hitCount;
                    bpt.Enabled = enabled;
                    CyBasic.RaiseEvent(m_onBreakpointChanged, this, new CyBreakpointEventArgs(bpt, CyBreakpointChangeType.MODIFIED));
                }
            }

            return CyErr.Ok;
        }
        #region BREAKPOINT CALLBACKS

        /// <summary>
        /// Setups the breakpoint complete.
        /// </summary>
        /// <param name="st">The status.</param>
        private void SetBreakpointComplete(CyCompletedCommandStatus<CyReturnedBreakPoint, CyBreakpoint> st)
        {
            // All breakpoint completions are handled on the synchronizer thread because they may
            // show dialogs.
            if (m_synchronizer.InvokeRequired)
            {
                m_synchronizer.AsyncInvoke(new CyCommandComplete<CyReturnedBreakPoint, CyBreakpoint>(this.SetBreakpointComplete), st);
            }
            else
            {
                bool q;
                if (st.Data != null)
                {
                    lock (m_cacheLock)
                    {
                        // The breakpoint may have been removed while the set request was in
                        // flight.
                        q = m_cacheVars.Breakpoints.Contains(st.Tag);
                    }

                    lock (m_backendLock)
                    {
                        if (q)
                        {
                            st.Tag.BackendData = st.Data;
                            CyBasic.RaiseEvent(m_onBreakpointChanged, this, new CyBreakpointEventArgs(st.Tag, CyBreakpointChangeType.MODIFIED));

                            // DATA_ERROR from the backend means it was not set. Any other data
                            // with an error means it was set but its condition was rejected, so
                            // the condition is dropped.
                            if (st.Tag.BackendData == CyReturnedBreakPoint.DATA_ERROR)
                            {
                                m_backendVars.MessageMgr.WriteLine(string.Format(zalroviomsg.backendwrapper_breakpoint_err,
                                    st.Tag.Location, st.Error.Message));
                            }
                            else if (st.IsNotOK)
                            {
                                dbg.BkptInvalidCondition(m_backendVars.MessageMgr, st.Tag.Condition, st.Tag.Location);
                                st.Tag.Condition = string.Empty;
                            }
                        }
                        else if (st.IsOK)
                        {
                            m_backendVars.Backend.RemoveBreakpoint(RemoveBreakpointComplete, st.Tag, st.Data.BackendTag);
                        }
                    }
                }
                else
                {
                    lock (m_backendLock)
                    {
                        st.Tag.BackendData = CyReturnedBreakPoint.DATA_ERROR;
                        m_backendVars.MessageMgr.WriteLine(string.Format(zalroviomsg.backendwrapper_breakpoint_err,
                            st.Tag.Location, st.Error.Message));
                    }
                }
            }
        }

        /// <summary>
        /// Removes the breakpoint complete.
        /// </summary>
        /// <param name="st">The status.</param>
        private void RemoveBreakpointComplete(CyCompletedCommandStatus<CyBreakpoint> st)
        {
            if (m_synchronizer.InvokeRequired)
            {
                m_synchronizer.AsyncInvoke(new CyCommandComplete<CyBreakpoint>(this.RemoveBreakpointComplete), st);
            }
            else
            {
                // Failure to remove on the target puts the breakpoint back in the local list so
                // that both sides agree.
                if (st.IsNotOK)
                {
                    lock (m_cacheLock)
                    {
                        FinishBreakpointAdd(st.Tag);
                    }

                    lock (m_backendLock)
                    {
                        dbg.RemoveBreakpointFailed(m_backendVars.MessageMgr, st.Tag.Location);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the breakpoint complete.
        /// </summary>
        /// <param name="st">The status.</param>
        private void UpdateBreakpointComplete(CyCompletedCommandStatus<CyPair<CyBreakpoint, string>> st)
        {
            if (m_synchronizer.InvokeRequired)
            {
                m_synchronizer.AsyncInvoke(new CyCommandComplete<CyPair<CyBreakpoint, string>>(this.UpdateBreakpointComplete), st);
            }
            else
            {
                if (st.IsOK)
                {
                    FinishBreakpointUpdate(st.Tag.First, st.Tag.Second, st.Tag.First.HitCount, st.Tag.First.Enabled);
                }
                else
                {
                    /* debugger will not disable, require user action instead. */
                    st.Tag.First.Condition = string.Empty;

                    /* send a message to the user */
                    lock (m_backendLock)
                    {
                        dbg.BkptInvalidCondition(m_backendVars.MessageMgr, st.Tag.Second, st.Tag.First.Location);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the breakpoint complete.
        /// </summary>
        /// <param name="st">The status.</param>
        private void UpdateBreakpointComplete(CyCompletedCommandStatus<CyPair<CyBreakpoint, uint>> st)
        {
            if (st.IsOK)
            {
                FinishBreakpointUpdate(st.Tag.First, st.Tag.First.Condition, st.Tag.Second, st.Tag.First.Enabled);
            }
        }

        /// <summary>
        /// Updates the breakpoint complete.
        /// </summary>
        /// <param name="st">The status.</param>
        private void UpdateBreakpointComplete(CyCompletedCommandStatus<CyPair<CyBreakpoint, bool>> st)
        {
            if (st.IsOK)
            {
                FinishBreakpointUpdate(st.Tag.First, st.Tag.First.Condition, st.Tag.First.HitCount, st.Tag.Second);
            }
        }

        #endregion

        #region GENERIC BREAKPOINT UTILITIES

        /// <summary>
        /// Finds all the breakpoints associated with linenumber and file name.
        /// </summary>
        /// <param name="fullname">The fully qualified name of the filename.</param>
        /// <param name="line">The line number.</param>
        /// <param name="includeShifted">include breakpoints which are shifted.</param>
        /// <param name="shiftedBreakpointExists">the breakpoint was not added since it is a shifted break point in the disabled list</param>
        /// <returns>status of the command.</returns>
        public CyLinkedList<CyBreakpoint> FindBreakpoints(string fullname, int line, bool includeShifted, out bool shiftedBreakpointExists)
        {
            shiftedBreakpointExists = false;
            CyLinkedList<CyBreakpoint> l = new CyLinkedList<CyBreakpoint>();

            string bptFileNameAnchor = GarneZaPlugin.GetAppPlugin().ProjectData.ProjectDir;
            CyPathUtil pathUtil = CyApp.GetCurrentApp().PathUtil;
            CyErr err;
            // An uncanonicalizable name matches nothing, and an empty list is returned.
            string desiredCanonicalName = pathUtil.CreateCanonical(fullname, bptFileNameAnchor, out err);
            if (err.IsOk)
            {
                lock (m_cacheLock)
                {
                    foreach (CyBreakpoint bpt in m_cacheVars.Breakpoints)
                    {
                        CyFileLineBreakpoint lfpt = bpt as CyFileLineBreakpoint;
                        if (IsBreakpointLocationMatch(pathUtil, desiredCanonicalName, line, bptFileNameAnchor, lfpt))
                        {
                            if (IsBreakpointLocationShifted(lfpt))
                            {
                                shiftedBreakpointExists = true;
                                if (includeShifted)
                                {
                                    l.AddLast(bpt);
                                }
                            }
                            else
                            {
                                l.AddLast(bpt);
                            }
                        }
                        else
                        {
                            if (IsBreakpointLocationMatch(pathUtil, desiredCanonicalName, line, bptFileNameAnchor, bpt.BackendData))
                            {
                                l.AddLast(bpt);
                            }
                        }
                    }
                }
            }

            return l;
        }

        private static bool IsBreakpointLocationMatch(CyPathUtil pathUtil, string desiredCanonicalName, int desiredLineNum, string bptFileNameAnchor, CyFileLineBreakpoint lfbpt)
        {
            if (lfbpt != null)
            {
                return IsBreakpointLocationMatch(
                    pathUtil, 
                    desiredCanonicalName,
                    desiredLineNum,
                    bptFileNameAnchor,
                    lfbpt.Filename,
                    (lfbpt.BackendData != null && lfbpt.BackendData.LineNumber > 0) ? lfbpt.BackendData.LineNumber : lfbpt.Line);
            }

            return false;
        }

        private static bool IsBreakpointLocationMatch(CyPathUtil pathUtil, string desiredCanonicalName, int desiredLineNum, string bptFileNameAnchor, CyReturnedBreakPoint bpt)
        {
            return (bpt != null) ? IsBreakpointLocationMatch(pathUtil, desiredCanonicalName, desiredLineNum, bptFileNameAnchor, bpt.FileName, bpt.LineNumber) : false;
        }

        /// <summary>
        /// The line is compared first because it is cheap. Paths are compared in canonical form
        /// relative to the project directory.
        /// </summary>
        private static bool IsBreakpointLocationMatch(CyPathUtil pathUtil, string desiredCanonicalName, int desiredLineNum, string bptFileNameAnchor, string bptFileName, int bptLineNum)
        {
            if (desiredLineNum != bptLineNum)
            {
                return false;
            }

            CyErr err;
            string bptCanonicalName = pathUtil.CreateCanonical(bptFileName, bptFileNameAnchor, out err);
            if (err.IsOk && CyBasic.StringEqual(bptCanonicalName, desiredCanonicalName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shifted means the backend placed the breakpoint on a different line than requested, for
        /// example a request on line 10 bound to line 12.
        /// </summary>
        private static bool IsBreakpointLocationShifted(CyFileLineBreakpoint bpt)
        {
            bool shifted = false;
            if (bpt.BackendData != null)
            {
                shifted = (bpt.BackendData.LineNumber != bpt.Line);
            }

            return shifted;
        }

        /// <summary>
        /// Handles the file deleted.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.IO.FileSystemEventArgs"/> instance containing the event data.</param>
        private void HandleFileDeleted(object sender, FileSystemEventArgs e)
        {
            string fileName;
            lock (m_backendLock)
            lock (m_cacheLock)
            {
                // Names are compared case-insensitively without directory, so a same-named file in
                // another watched directory also disables these breakpoints.
                foreach (CyBreakpoint bpt in m_cacheVars.Breakpoints)
                {
                    if (bpt is CyFileLineBreakpoint && bpt.Enabled)
                    {
                        fileName = Path.GetFileName(((CyFileLineBreakpoint)bpt).Filename);
                        if (string.Equals(e.Name, fileName, StringComparison.OrdinalIgnoreCase))
                        {
                            this.UpdateBreakpointEnabled(bpt, false);
                        }
                    }
                }
            }
        }

        private void ShowWptMessage(string location)
        {
            lock (m_backendLock)
            {
                dbg.WatchpointOutOfScope(m_backendVars.MessageMgr, location);
            }
        }

        [Conditional("DEBUG")]
        private void ValidateState(params CyAutoDbgRunState[] states)
        {
        }

        [Conditional("DEBUG")]
        private void ValidateState(bool runState, params CyAutoDbgRunState[] states)
        {
        }

        /// <summary>
        /// Debug-only check that the current run state is one of the given states. In release
        /// builds calls to it are removed.
        /// </summary>
        [Conditional("DEBUG")]
        private void ValidateState(bool validateRunSent, bool runSentState, params CyAutoDbgRunState[] states)
        {
            CyAutoDbgRunState curState;
            bool isTrue;
            
            lock (m_backendLock)
            {
                curState = m_backendVars.RunStatus;
            }

            isTrue = false;
            foreach (CyAutoDbgRunState ad in states)
            {
                isTrue |= (ad == curState);
            }
        }

        #endregion
    }
}
