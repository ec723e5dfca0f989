/*
 * Drives a GDB process in its machine-interface mode for a debugger front end. Public methods
 * build command objects and append them, singly or as flagged chains, to a shared command queue; a
 * writer thread sends them one at a time, and two reader threads parse every stdout and stderr
 * line. Mode, both queues, the log and the current thread and frame live in one shared object
 * guarded by a lock the caller supplies, and Monitor.Wait/PulseAll on that lock is how the threads
 * hand work to each other. The writer sends the next command only when no earlier one awaits its
 * result record, and the reader pops the awaited command on each result record and pulses the
 * writer. Connect must come first and WaitForInitialization must succeed before commands are
 * accepted; stops, exits and errors come back through the constructor's callbacks.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB;
using NorleNo.Common.Debugger.GDB.MI.MiCmd;
using NorleNo.Common.Debugger.GDB.Stub;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;
using NorleNo.JalneMex;

#endregion

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// 
    /// </summary>
    public class CyGdbInterface : IDisposable
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="bp"></param>
        public delegate void BreakpointHit(CyReturnedBreakPoint bp);
        /// <summary>
        /// 
        /// </summary>
        public delegate void DebugSessionComplete();
        /// <summary>
        /// 
        /// </summary>
        /// <param name="error"></param>
        public delegate void DebugSessionError(string error, string logDetails);
        /// <summary>
        /// Delegate definition for processing output text
        /// </summary>
        /// <param name="output"></param>
        private delegate void ParseOutput(string output);
        /// <summary>
        /// 
        /// </summary>
        /// <param name="signal"></param>
        /// <param name="bp"></param>
        public delegate void SignalHit(string signal, CyReturnedBreakPoint bp);
        /// <summary>
        /// 
        /// </summary>
        private enum CyGdbMode
        {
            /// <summary>
            /// 
            /// </summary>
            UnConnected = 0,
            /// <summary>
            /// 
            /// </summary>
            Init,
            /// <summary>
            /// 
            /// </summary>
            Run,
            /// <summary>
            /// 
            /// </summary>
            Paused,
            /// <summary>
            /// 
            /// </summary>
            Disposed,
        }
        /// <summary>
        /// 
        /// </summary>
        private class CyGdbSharedVariables
        {
            /// <summary>
            /// 
            /// </summary>
            public CyGdbMode State;
            /// <summary>
            /// 
            /// </summary>
            public CySpawner GdbProcess;
            /// <summary>
            /// 
            /// </summary>
            public IList<CyGdbCommand> CmdQueue;
            /// <summary>
            /// 
            /// </summary>
            public IList<CyGdbCommand> RespQueue;
            /// <summary>
            /// 
            /// </summary>
            public bool AbortThread;
            /// <summary>
            /// 
            /// </summary>
            public string Log;
            /// <summary>
            /// 
            /// </summary>
            public int Thread;
            /// <summary>
            /// 
            /// </summary>
            public int Frame;
        }
        /// <summary>
        /// 
        /// </summary>
        public event EventHandler<CyLogChangedEventArgs> OnLogChanged
        {
            // Subscribing takes the shared lock, the same one the reader and writer threads hold
            // when they reach AppendToLog, so changes to the handler list are serialized with the
            // raising of this event.
            add
            {
                lock (m_sharedLock)
                {
                    m_onLogChanged += value;
                }
            }
            // Unsubscribing uses the same lock as subscribing, so a handler cannot be removed
            // while a reader or writer thread holding that lock is raising the event.
            remove
            {
                lock (m_sharedLock)
                {
                    m_onLogChanged -= value;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private const int GDB_SIM_DELAY = 5000;
        /// <summary>
        /// 
        /// </summary>
        public const int DEFAULT_CONNECT_TIME = 20000;
        /// <summary>
        /// 
        /// </summary>
        public const int DEFAULT_DISCONNECT_TIME = 5000;

        /// <summary>
        /// Upper bound, in characters, that LogData holds the stored log near by cutting older text
        /// from the front.
        /// </summary>
        private const int LOG_LIMIT = 1048566;

        /// <summary>
        /// First-character markers of GDB/MI output lines: '*' exec async, '+' status async, '='
        /// notify async, '~' console stream, '&amp;' log stream, '@' target stream and '^' result
        /// record. ReadFromStream switches on line[0] against most of these.
        /// </summary>
        private const char IDENT_ASYNC_EXEC = '*';
        private const char IDENT_ASYNC_STATUS = '+';
        private const char IDENT_ASYNC_NOTIFY = '=';
        private const char IDENT_STREAM_CONSOLE = '~';
        private const char IDENT_STREAM_LOG = '&';
        private const char IDENT_STREAM_TARGET = '@';
        private const char IDNET_RESULT_RECORD = '^';

        /// <summary>
        /// Result classes that follow '^'; ParseResult compares the text before the first comma
        /// against these to pick how the awaited command is answered.
        /// </summary>
        private const string ResultRecordDone = "done";
        private const string ResultRecordConnected = "connected";
        private const string ResultRecordError = "error";
        private const string ResultRecordRunning = "running";
        private const string ResultRecordExit = "exit";

        /// <summary>
        /// Exec async classes that follow '*'; ParseOutOfBand acts on stopped and leaves running to
        /// the command objects.
        /// </summary>
        private const string OutOfBandStopped = "stopped";
        private const string OutOfBandRunning = "running";

        /// <summary>
        /// Values of the reason field of a stopped record; ParseOutOfBand picks a callback from
        /// them and ProcessBreakpointHit maps them to a CyBreakReason.
        /// </summary>
        private const string StoppedExitedNormally = "exited-normally";
        private const string StoppedBreakpointHit = "breakpoint-hit";
        private const string StoppedWatchpointHit = "watchpoint-trigger";
        private const string StoppedAccessWatchpoint = "access-watchpoint-trigger";
        private const string StoppedReadWatchpoint = "read-watchpoint-trigger";
        private const string StoppedWatchpointScope = "watchpoint-scope";
        private const string StoppedLocationReached = "location-reached";
        private const string StoppedSignal = "signal-received";
        private const string StoppedEndSteppingRange = "end-stepping-range";
        private const string StoppedFunctionFinished = "function-finished";

        /// <summary>
        /// Prompt GDB prints when ready; the first one seen in Init moves the state to Paused,
        /// which is what WaitForInitialization waits for.
        /// </summary>
        private const string GdbPrompt = "(gdb)";

        /// <summary>
        /// Text searched for in console stream lines; a match is reported through the error
        /// callback with the whole line as log details.
        /// </summary>
        private const string GDBError = "A problem internal to GDB has been detected";

        /// <summary>
        /// Executable that Connect starts; it is fixed by the constructor.
        /// </summary>
        private string m_gdbPath;
        /// <summary>
        /// Threads started by Connect; they are background threads, and they end when their streams
        /// close or, for the writer, when AbortThread is seen while waiting.
        /// </summary>
        private Thread m_readerThread;
        private Thread m_errorThread;
        private Thread m_writerThread;
        /// <summary>
        /// Callbacks from the constructor; Dispose nulls them under the shared lock, so each caller
        /// tests one, then tests it again under that lock before invoking it.
        /// </summary>
        private BreakpointHit m_breakpointCB;
        private DebugSessionComplete m_completeCB;
        private DebugSessionError m_errorCB;
        private SignalHit m_signalCB;
        /// <summary>
        /// Backing delegate for OnLogChanged; AppendToLog raises it for every line sent to or
        /// received from GDB.
        /// </summary>
        private event EventHandler<CyLogChangedEventArgs> m_onLogChanged;
        /// <summary>
        /// Console and target stream text gathered since the last result record; it is passed with
        /// the next result record to the command that record answers, then cleared.
        /// </summary>
        private IList<string> m_consoleOutput;
        /// <summary>
        /// All state shared between the public methods and the three threads; every read or write
        /// of it is meant to happen under m_sharedLock.
        /// </summary>
        private CyGdbSharedVariables m_shared;
        /// <summary>
        /// Lock object handed in by the constructor's caller. It guards m_shared, the callbacks and
        /// the event, and it is also the monitor for every Wait and PulseAll here, so any other
        /// code that locks or pulses it takes part in those waits.
        /// </summary>
        private readonly object m_sharedLock;
        /// <summary>
        /// Collects the console lines printed for the info variables console command. It starts as
        /// "done," so that, when the result record arrives, the whole text splits into a done class
        /// and a payload of the joined console lines; it is reset afterwards.
        /// </summary>
        private string m_globals = "done,";
        /// <summary>
        /// 
        /// </summary>
        public string Log
        {
            get
            {
                string ret;
                // Read under the lock because LogData replaces the string from the reader threads.
                lock (m_sharedLock)
                {
                    ret = m_shared.Log.ToString();
                }
                return ret;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="cmd"></param>
        private void QueueCommand(CyGdbCommand cmd)
        {
            // Wraps the single command in an array so it is added and pulsed exactly as a batch
            // would be.
            QueueCommands(new[] { cmd });
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="cmds"></param>
        private void QueueCommands(IEnumerable<CyGdbCommand> cmds)
        {
            // Monitor locks are reentrant, so the many callers that already hold the shared lock
            // can call this.
            lock (m_sharedLock)
            {
                // All commands of a batch are appended during one hold of the lock, so a chain is
                // contiguous in the queue when added and no other caller's command lands between
                // its members.
                foreach (CyGdbCommand cmd in cmds)
                {
                    m_shared.CmdQueue.Add(cmd);
                }
                // Wakes the writer, which waits while the command queue is empty or a reply is
                // outstanding.
                Monitor.PulseAll(m_sharedLock);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        /// <param name="response"></param>
        private void AppendToLog(string data, bool response)
        {
            //never perform mutex locking in event raising
            if (CyApp.GetCurrentApp().IsUnitTest)
            {
                // unit tests don't have any intentions on updating
                // the UI. this keeps they from overloading it
                LogData(data);
            }
            // Raised on every call; response is true for lines read from GDB and false for lines
            // sent to it. In unit tests the line is also stored in the log through LogData.
            CyLogChangedEventArgs args = new CyLogChangedEventArgs(data, response);
            CyBasic.RaiseEvent(m_onLogChanged, this, args);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        private void LogData(string data)
        {
            lock (m_sharedLock)
            {
                // A single piece of data longer than the limit keeps only its last LOG_LIMIT
                // characters.
                if (data.Length >= LOG_LIMIT)
                {
                    data = data.Substring(data.Length - LOG_LIMIT);
                }
                // When appending would pass the limit, the front of the log is cut to LOG_LIMIT
                // minus the new data's length. With a limit of 10, a log of 8 characters and data
                // of 4 gives 12 > 10, so the log keeps its last 6 characters and then gets the 4
                // plus a newline; the newline can take the total slightly past the limit.
                if (m_shared.Log.Length + data.Length > LOG_LIMIT)
                {
                    int length = LOG_LIMIT - data.Length;
                    // The start index is always positive here, because this branch runs only when
                    // the log is longer than LOG_LIMIT minus the data length; data exactly
                    // LOG_LIMIT long empties the log first.
                    m_shared.Log = m_shared.Log.Substring(m_shared.Log.Length - length);
                }
                m_shared.Log += data + Environment.NewLine;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        [Conditional("DEBUG")]
        private void LogData_Debug(string data)
        {
            // Because of the Conditional attribute, calls to this method, including evaluation of
            // their arguments, are removed from builds without the DEBUG symbol.
            LogData(data);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private CyErr GenerateInvalidStateError(CyGdbCommand cmd)
        {
            string state;
            lock (m_sharedLock)
            {
                // The state name gains a -WillRun suffix when a RUN command is still queued or
                // awaiting a reply, giving for example Paused-WillRun, which explains refusals
                // from methods that also check WillRun.
                state = m_shared.State.ToString();
                if (WillRun())
                    state += "-WillRun";
            }
            return new CyErr(string.Format(resource.MiInvalidState, cmd.CommandType, state));
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool WillRun()
        {
            lock (m_sharedLock)
            {
                // Both queues are searched because a RUN counts as pending from the time it is
                // queued until its result record pops it from the response queue; the state itself
                // stays Paused until the ^running reply.
                foreach (CyGdbCommand cmd in m_shared.CmdQueue)
                    if (CyGdbCommandType.RUN == cmd.CommandType)
                        return true;
                foreach (CyGdbCommand cmd in m_shared.RespQueue)
                    if (CyGdbCommandType.RUN == cmd.CommandType)
                        return true;
            }
            return false;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Ttag"></typeparam>
        /// <param name="err"></param>
        /// <param name="tag"></param>
        private void NoCB<Ttag>(CyErr err, Ttag tag)
        {
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tdata"></typeparam>
        /// <typeparam name="Ttag"></typeparam>
        /// <param name="err"></param>
        /// <param name="client"></param>
        /// <param name="data"></param>
        private void RestartFailedCmd<Tdata, Ttag>(CyErr err, CyPair<NoReturnReply<Ttag>, Ttag> client, Tdata data) where Tdata : CyReturnedData
        {
            // Used as the evaluate step's callback in Restart: the returned data is ignored and
            // only the error is forwarded to the client's reply and tag held in the pair.
            client.First(err, client.Second);
        }
        /// <summary>
        /// 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="wasUser"></param>
        protected virtual void Dispose(bool wasUser)
        {
            // The finalizer passes false, so only an explicit Dispose clears the callbacks and
            // disconnects.
            if (wasUser)
            {
                // we need to unregister the callbacks to the debugger
                // this is so that we don't keep the debugger alive with
                // something request.
                lock (m_sharedLock)
                {
                    // Cleared under the lock so the reader's recheck-under-lock pattern sees null
                    // from here on and no callback runs after Dispose returns.
                    m_breakpointCB = null;
                    m_completeCB = null;
                    m_signalCB = null;
                    m_errorCB = null;
                    // Disconnect is called only when Connect has moved the state on; it takes the
                    // same lock again, which is reentrant.
                    if (m_shared.State != CyGdbMode.UnConnected &&
                        m_shared.State != CyGdbMode.Disposed)
                    {
                        Disconnect();
                    }
                    // Disposed ends the life of the object: Connect accepts only UnConnected, and
                    // methods that check the state refuse Disposed.
                    m_shared.State = CyGdbMode.Disposed;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        ~CyGdbInterface()
        {
            Dispose(false);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="gdbpath"></param>
        /// <param name="bkpt"></param>
        /// <param name="complete"></param>
        /// <param name="error"></param>
        /// <param name="signal"></param>
        /// <param name="lck"></param>
        public CyGdbInterface(string gdbpath,
            BreakpointHit bkpt,
            DebugSessionComplete complete,
            DebugSessionError error,
            SignalHit signal,
            object lck)
        {
            // The caller's lock object is used as given; it must not be null, since lock on null
            // throws.
            m_sharedLock = lck;
            m_breakpointCB = bkpt;
            m_completeCB = complete;
            m_errorCB = error;
            m_signalCB = signal;
            m_gdbPath = gdbpath;
            m_shared = new CyGdbSharedVariables();
            m_shared.CmdQueue = new List<CyGdbCommand>();
            m_shared.RespQueue = new List<CyGdbCommand>();
            m_shared.State = CyGdbMode.UnConnected;
            m_shared.Log = string.Empty;
            // Thread starts at 1 and frame at 0; SetStackFrame changes both and every stop sets
            // Frame back to 0. Command methods read them when building a command, not when it is
            // sent.
            m_shared.Thread = 1;
            m_shared.Frame = 0;
            m_consoleOutput = new List<string>();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="logfile"></param>
        /// <returns></returns>
        public CyErr Connect(string logfile, string debugFile)
        {
            CyErr ret = CyErr.Ok;
            lock (m_sharedLock)
            {
                // Only an UnConnected instance starts GDB; a second call while connected or
                // initializing returns an error and starts nothing.
                if (m_shared.State == CyGdbMode.UnConnected)
                {
                    // Init is set before the process starts so that WaitForInitialization can wait
                    // for the first prompt, which the reader turns into Paused.
                    m_shared.State = CyGdbMode.Init;
                    // GDB is started in MI mode with the debug file in quotes, so a file named my
                    // app.elf becomes the arguments -interpreter=mi "my app.elf".
                    m_shared.GdbProcess = new CySpawner(m_gdbPath,
                        " -interpreter=mi " + "\"" + debugFile + "\"",
                        "GDB");
                    ret = m_shared.GdbProcess.Start(logfile);
                    // Cleared before the threads start, so a writer from this session does not
                    // exit at once because of a flag left set by an earlier Disconnect.
                    m_shared.AbortThread = false;
                    if (ret.IsOk)
                    {
                        // Each thread reads the stream it needs from m_shared under the lock, so
                        // it blocks until this method releases the lock, by which time the process
                        // is stored.
                        m_readerThread = CyBasic.CreateThreadWithInvariantCulture(StdoutReaderThread);
                        m_readerThread.Name = "GDB Stdout Reader";
                        m_readerThread.IsBackground = true;
                        m_readerThread.Start();
                        m_errorThread = CyBasic.CreateThreadWithInvariantCulture(StderrReaderThread);
                        m_errorThread.Name = "GDB Stderr Reader";
                        m_errorThread.IsBackground = true;
                        m_errorThread.Start();
                        m_writerThread = CyBasic.CreateThreadWithInvariantCulture(WriterThread);
                        m_writerThread.Name = "GDB Writer";
                        m_writerThread.IsBackground = true;
                        m_writerThread.Start();
                        // this will wake up the writer thread
                        Monitor.PulseAll(m_sharedLock);
                    }
                    else
                    {
                        // After a failed start the state goes back to UnConnected so Connect can
                        // be tried again.
                        m_shared.State = CyGdbMode.UnConnected;
                    }
                }
                else
                {
                    ret = new CyErr(resource.MiInvalidWhileRunning);
                }
            }
            return ret;
        }

        /// <summary>
        /// blocks until GDB is finished initializing or time out has occurred
        /// </summary>
        public CyErr WaitForInitialization(int timeout)
        {
            CyErr ret = CyErr.Ok;
            lock (m_sharedLock)
            {
                // A single wait: it returns on the first pulse of the shared lock or after timeout
                // milliseconds. Any pulse, such as one from a queued command, also ends it, and
                // the state is then checked only once.
                if (m_shared.State == CyGdbMode.Init && timeout > 0)
                {
                    Monitor.Wait(m_sharedLock, timeout);

                    // Still not Paused after the wait means no prompt arrived in time, or the wait
                    // was woken by another pulse first.
                    if (m_shared.State != CyGdbMode.Paused)
                    {
                        ret = new CyErr(resource.MiInitTimeout);
                    }
                }
                else
                {
                    // No wait is done when the state is past Init or the timeout is zero or less;
                    // success then means the state is already Paused, and Run or UnConnected
                    // returns an error.
                    if (m_shared.State != CyGdbMode.Paused)
                    {
                        ret = new CyErr(resource.MiInvalidWhileRunning);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 
        /// </summary>
        public CyErr Disconnect()
        {
            lock (m_sharedLock)
            {
                // Queued and awaited commands are dropped without their callbacks being called.
                m_shared.CmdQueue.Clear();
                m_shared.RespQueue.Clear();
                // Tells the writer to return the next time it checks while waiting, which the
                // PulseAll below brings about if it is waiting now.
                m_shared.AbortThread = true;
                if (m_shared.GdbProcess != null &&
                    m_shared.GdbProcess.HasStarted &&
                    !m_shared.GdbProcess.HasExited)
                {
                    // Closing the streams ends the readers' blocked reads before the process is
                    // terminated; the readers and writer also call this method when their own
                    // reads or writes fail.
                    m_shared.GdbProcess.StandardError.Close();
                    m_shared.GdbProcess.StandardInput.Close();
                    m_shared.GdbProcess.StandardOutput.Close();
                    m_shared.GdbProcess.Terminate();
                }
                Monitor.PulseAll(m_sharedLock);
                // Set after the pulse but still under the lock, so woken threads see UnConnected
                // when they reacquire it.
                m_shared.State = CyGdbMode.UnConnected;
            }
            return CyErr.Ok;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Run<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbRunCommand<Tclient> cmd = new CyGdbRunCommand<Tclient>(cb, client);

            lock (m_sharedLock)
            {
                // A resume is accepted only when paused with no RUN pending, and the check and the
                // queuing happen in one hold of the lock so the check cannot go stale first; most
                // methods below follow this pattern.
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="filename"></param>
        /// <param name="lineno"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr RunUntil<Tclient>(string filename,
            int lineno,
            NoReturnReply<Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbExecUntilCommand<Tclient> cmd;

            lock (m_sharedLock)
            {
                // The current thread is read under the lock and fixed into the command, so a later
                // SetStackFrame does not change which thread this command targets.
                cmd = new CyGdbExecUntilCommand<Tclient>(filename,
                    lineno,
                    m_shared.Thread,
                    cb,
                    client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="resetStr"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Restart<Tclient>(string resetStr, NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            // The pair lets RestartFailedCmd, the evaluate step's callback, reach the client's
            // reply and tag, even though the evaluate command is typed on the pair.
            CyPair<NoReturnReply<Tclient>, Tclient> pair = new CyPair<NoReturnReply<Tclient>, Tclient>(cb, client);
            CyGdbCtrlCCommand<Tclient> interrupt;
            CyGdbEvaluateExpressionCmd<CyPair<NoReturnReply<Tclient>, Tclient>> evaluate;
            CyGdbContinueCommand<Tclient> cont;

            lock (m_sharedLock)
            {
                // The chain is interrupt, evaluate the reset expression in the current thread and
                // frame, then continue; the flags mark its first and last members so
                // RemoveChainedCommand can drop the rest when a member ends the chain on failure.
                interrupt = new CyGdbCtrlCCommand<Tclient>(cb, client);
                evaluate = new CyGdbEvaluateExpressionCmd<CyPair<NoReturnReply<Tclient>, Tclient>>(resetStr,
                    m_shared.Thread,
                    m_shared.Frame,
                    false,
                    RestartFailedCmd<CyReturnedData, Tclient>,
                    pair);
                cont = new CyGdbContinueCommand<Tclient>(m_shared.Thread, cb, client);

                interrupt.StartOfChain = true;
                interrupt.PartOfChain = true;
                evaluate.PartOfChain = true;
                cont.PartOfChain = true;
                cont.EndOfChain = true;

                // Accepted while running as well as paused, since the chain starts with an
                // interrupt; WillRun is not checked here.
                if (m_shared.State == CyGdbMode.Paused || m_shared.State == CyGdbMode.Run)
                    QueueCommands(new CyGdbCommand[] {interrupt, evaluate, cont});
                else
                    ret = GenerateInvalidStateError(cont);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Continue<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbContinueCommand<Tclient> cmd;

            lock (m_sharedLock)
            {
                // Continue needs Paused with no RUN pending; the state becomes Run only when GDB
                // answers with ^running.
                cmd = new CyGdbContinueCommand<Tclient>(m_shared.Thread, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }

        /// <summary>
        /// send ctrl + C to GDB, effectively alerting it to stop
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Break<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbCtrlCCommand<Tclient> cmd = new CyGdbCtrlCCommand<Tclient>(cb, client);

            lock (m_sharedLock)
            {
                // Accepted only in Run, the state set by a ^running reply; the writer sends Ctrl-C
                // rather than a text command for it.
                if (m_shared.State == CyGdbMode.Run)
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Abort<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbCtrlCCommand<Tclient> interrupt = new CyGdbCtrlCCommand<Tclient>(cb, client);
            CyGdbStopProgramCommand<Tclient> stop = new CyGdbStopProgramCommand<Tclient>(cb, client);

            // Interrupt then stop the program, as one chain. No state check is made, so this is
            // queued even when paused or unconnected and always returns Ok.
            interrupt.StartOfChain = true;
            interrupt.PartOfChain = true;
            stop.PartOfChain = true;
            stop.EndOfChain = true;

            lock (m_sharedLock)
            {
                QueueCommands(new CyGdbCommand[] { interrupt, stop });
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr StepOut<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbStepOutCommand<Tclient> cmd;

            lock (m_sharedLock)
            {
                // Captures the current thread; like the other stepping methods it needs Paused
                // with no RUN pending, and where execution ends is reported later through the
                // breakpoint callback when the stop record arrives.
                cmd = new CyGdbStepOutCommand<Tclient>(m_shared.Thread, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Next<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbNextCommand<Tclient> cmd;

            lock (m_sharedLock)
            {
                // Same rules as StepOut; the stop that follows typically carries
                // end-stepping-range, which ProcessBreakpointHit maps to RANGE_STEPPING_FINISHED.
                cmd = new CyGdbNextCommand<Tclient>(m_shared.Thread, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Step<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbStepCommand<Tclient> cmd;

            lock (m_sharedLock)
            {
                // Same rules as the other stepping methods; only the command type differs.
                cmd = new CyGdbStepCommand<Tclient>(m_shared.Thread, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr StepInstruction<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbStepInstrCommand<Tclient> cmd;

            lock (m_sharedLock)
            {
                // Same rules as the other stepping methods, acting on one machine instruction per
                // the command type.
                cmd = new CyGdbStepInstrCommand<Tclient>(m_shared.Thread, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr NextInstruction<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbNextInstrCommand<Tclient> cmd;

            lock (m_sharedLock)
            {
                // Same rules as the other stepping methods, acting on one machine instruction per
                // the command type.
                cmd = new CyGdbNextInstrCommand<Tclient>(m_shared.Thread, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="file"></param>
        /// <param name="line"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Jump<Tclient>(String file,
            int line,
            NoReturnReply<Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbBreakpointCommand<Tclient> breakpoint;
            CyGdbJumpCommand<Tclient> cmd;

            lock (m_sharedLock)
            {
                // A temporary breakpoint is set at the target line before the jump, with hw false,
                // temp true, hit count 0 and no reply callback, so the program stops there.
                breakpoint = new CyGdbBreakpointCommand<Tclient>(file,
                    line,
                    false,
                    true,
                    0,
                    null,
                    client);
                // The jump also receives the breakpoint callback; ParseResult treats a done reply
                // to a jump as a stop and sets the state back to Paused.
                cmd = new CyGdbJumpCommand<Tclient>(file,
                    line,
                    m_shared.Thread,
                    cb,
                    client,
                    m_breakpointCB);
                breakpoint.StartOfChain = true;
                breakpoint.PartOfChain = true;
                cmd.PartOfChain = true;
                cmd.EndOfChain = true;
                // Both members are queued only together, so the jump is never sent without its
                // breakpoint being queued first.
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommands(new CyGdbCommand[] { breakpoint, cmd });
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="file"></param>
        /// <param name="line"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr ExecUntil<Tclient>(String file,
            int line,
            NoReturnReply<Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbExecUntilCommand<Tclient> cmd;

            lock (m_sharedLock)
            {
                // The current thread is read under the lock and fixed into the command, as in
                // RunUntil.
                cmd = new CyGdbExecUntilCommand<Tclient>(file,
                    line,
                    m_shared.Thread,
                    cb,
                    client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;

        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="funcname"></param>
        /// <param name="temp"></param>
        /// <param name="condition"></param>
        /// <param name="hitCount"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr SetBreakpoint<Tclient>(string funcname,
            bool hw,
            bool temp,
            string condition,
            uint hitCount,
            bool enabled,
            ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb,
            Tclient client)
        {
            // The four overloads differ only in how the location is given (function, file and
            // function, file and line, or address) and all share QueueBreakCommand for chaining
            // and the state check.
            CyGdbBreakpointCommand<Tclient> cmd = new CyGdbBreakpointCommand<Tclient>(funcname,
                hw,
                temp,
                hitCount,
                cb,
                client);
            return QueueBreakCommand(cmd, condition, enabled, cb, client);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="filename"></param>
        /// <param name="funcname"></param>
        /// <param name="temp"></param>
        /// <param name="condition"></param>
        /// <param name="hitCount"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr SetBreakpoint<Tclient>(string filename,
            string funcname,
            bool hw,
            bool temp,
            string condition,
            uint hitCount,
            bool enabled,
            ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb,
            Tclient client)
        {
            // File-and-function form; hw, temp and hitCount go into the break command itself,
            // while condition and enabled become follow-up commands.
            CyGdbBreakpointCommand<Tclient> cmd = new CyGdbBreakpointCommand<Tclient>(filename,
                funcname,
                hw,
                temp,
                hitCount,
                cb,
                client);
            return QueueBreakCommand(cmd, condition, enabled, cb, client);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="filename"></param>
        /// <param name="line"></param>
        /// <param name="temp"></param>
        /// <param name="condition"></param>
        /// <param name="hitCount"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr SetBreakpoint<Tclient>(string filename,
            int line,
            bool hw,
            bool temp,
            string condition,
            uint hitCount,
            bool enabled,
            ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb,
            Tclient client)
        {
            // File-and-line form; Jump builds the same kind of command with a null callback.
            CyGdbBreakpointCommand<Tclient> cmd = new CyGdbBreakpointCommand<Tclient>(filename,
                line,
                hw,
                temp,
                hitCount,
                cb,
                client);
            return QueueBreakCommand(cmd, condition, enabled, cb, client);

        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="addr"></param>
        /// <param name="temp"></param>
        /// <param name="condition"></param>
        /// <param name="hitCount"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr SetBreakpoint<Tclient>(ulong addr,
            bool hw,
            bool temp,
            string condition,
            uint hitCount,
            bool enabled,
            ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb,
            Tclient client)
        {
            // Address form; the address is passed through as a number.
            CyGdbBreakpointCommand<Tclient> cmd = new CyGdbBreakpointCommand<Tclient>(addr,
                hw,
                temp,
                hitCount,
                cb,
                client);
            return QueueBreakCommand(cmd, condition, enabled, cb, client);
        }

        /// <summary>
        /// queue a breakpoint command, along with the condition and disable chains
        /// </summary>
        private CyErr QueueBreakCommand<Tclient>(
            CyGdbBreakCommand<Tclient> cmd,
            string condition,
            bool enabled,
            ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            List<CyGdbCommand> cmds = new List<CyGdbCommand>();

            // The break command always goes first; the follow-up commands are built from it and so
            // refer to the breakpoint it creates.
            cmds.Add(cmd);

            CyGdbBreakConditionCreate<Tclient> conditionCreate =
                string.IsNullOrEmpty(condition) ?
                null :
                new CyGdbBreakConditionCreate<Tclient>(cmd, condition, cb, client);
            CyGdbDisableBreakpointCreate<Tclient> disableCreate =
                (enabled) ? null : new CyGdbDisableBreakpointCreate<Tclient>(cmd, cb, client);

            // A chain is formed only when a follow-up exists; a plain breakpoint is queued alone
            // without chain flags.
            if ((null != conditionCreate) || (null != disableCreate))
            {
                cmd.StartOfChain = true;
                cmd.PartOfChain = true;
                if (conditionCreate != null)
                {
                    conditionCreate.PartOfChain = true;
                    cmds.Add(conditionCreate);
                }
                // With a condition only, the condition step ends the chain; with a disable step,
                // that step ends it. Condition "i>3" with enabled false gives break, condition,
                // disable, with disable marked EndOfChain.
                if (null == disableCreate)
                {
                    conditionCreate.EndOfChain = true;
                }
                else
                {
                    disableCreate.PartOfChain = true;
                    disableCreate.EndOfChain = true;
                    cmds.Add(disableCreate);
                }
            }

            lock (m_sharedLock)
            {
                // Breakpoints may be added while running; the writer then puts an interrupt before
                // BREAK commands and a continue after them.
                if (m_shared.State == CyGdbMode.Paused || m_shared.State == CyGdbMode.Run)
                    QueueCommands(cmds);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="variable"></param>
        /// <param name="breakOn"></param>
        /// <param name="condition"></param>
        /// <param name="hitCount"></param>
        /// <param name="enabled"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr SetWatchBreakpoint<Tclient>(string variable,
            CyAutoDbgWatchType breakOn,
            string condition,
            uint hitCount,
            bool enabled,
            ReturnedDataReply<CyReturnedBreakPoint,Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            List<CyGdbCommand> cmds = new List<CyGdbCommand>();

            // A bare number is turned into a dereference, so 0x20000100 becomes *0x20000100 and
            // the watch is on that memory rather than on a constant.
            if(IsAddress(variable))
            {
                variable = "*" + variable;
            }
            
            CyGdbBreakWatch<Tclient> cmd = new CyGdbBreakWatch<Tclient>(variable,
                breakOn,
                cb, client);

            CyGdbBreakConditionCreate<Tclient> conditionCreate =
                string.IsNullOrEmpty(condition) ?
                null :
                new CyGdbBreakConditionCreate<Tclient>(cmd, condition, cb, client);
            // A hit count of zero means no count step is added.
            CyGdbBreakCountCreate<Tclient> countCreate = (hitCount == 0) ? null : new CyGdbBreakCountCreate<Tclient>(cmd, hitCount, cb, client);
            CyGdbDisableBreakpointCreate<Tclient> disableCreate = (enabled) ? null : new CyGdbDisableBreakpointCreate<Tclient>(cmd, cb, client);

            cmds.Add(cmd);

            // Each follow-up is marked EndOfChain only if no later one exists: condition and count
            // without disable give watch, condition, count, with count ending the chain.
            if ((null != conditionCreate) || (null != countCreate) || (null != disableCreate))
            {
                cmd.StartOfChain = true;
                cmd.PartOfChain = true;
                if (conditionCreate != null)
                {
                    conditionCreate.PartOfChain = true;
                    conditionCreate.EndOfChain = ((countCreate == null) && (null == disableCreate));
                    cmds.Add(conditionCreate);
                }
                if (countCreate != null)
                {
                    countCreate.PartOfChain = true;
                    countCreate.EndOfChain = (null == disableCreate);
                    cmds.Add(countCreate);
                }
                if (disableCreate != null)
                {
                    disableCreate.PartOfChain = true;
                    disableCreate.EndOfChain = true;
                    cmds.Add(disableCreate);
                }
            }

            lock (m_sharedLock)
            {
                // Watchpoints follow the same state rule as breakpoints, allowed in Paused or Run.
                if (m_shared.State == CyGdbMode.Paused || m_shared.State == CyGdbMode.Run)
                    QueueCommands(cmds);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }

        /// <summary>
        /// This function tries to determine if this text is an address embedded in it or not
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool IsAddress(string text)
        {
            text = text.Trim();
            ulong val;
            bool result = false;

            // Hex form: a 0x or 0X prefix followed by hex digits, with text after the first space
            // ignored, so "0x1F foo" counts as an address. Otherwise the whole trimmed text must
            // parse as an unsigned decimal, so "123" counts and "a+1" or "-5" does not; "0x" alone
            // takes the decimal path and fails.
            if(text.Length > 2 && text[0] == '0' && (text[1] == 'x' || text[1] == 'X'))
            {
                text = text.Substring(2);
                if(text.Contains(" "))
                {
                    text = text.Substring(0, text.IndexOf(' '));
                }
                NumberStyles styles = NumberStyles.HexNumber;
                result = UInt64.TryParse(text, styles, null, out val);
            }
            else
            {
                NumberStyles styles = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite;
                result = UInt64.TryParse(text, styles, null, out val);
            }

            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="number"></param>
        /// <param name="state"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr EnableBreakpoint<Tclient>(int number,
            bool state,
            NoReturnReply<Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbEnableBreakpoint<Tclient> cmd = new CyGdbEnableBreakpoint<Tclient>(number,
                state,
                cb,
                client);

            lock (m_sharedLock)
            {
                // Breakpoint edits, like creation, are accepted in Run as well as Paused.
                if (m_shared.State == CyGdbMode.Paused || m_shared.State == CyGdbMode.Run)
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="number"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr DeleteBreakpoint<Tclient>(int number,
            NoReturnReply<Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbDeleteBreakpoint<Tclient> cmd = new CyGdbDeleteBreakpoint<Tclient>(number,
                cb,
                client);

            lock (m_sharedLock)
            {
                // Deletion follows the same Paused-or-Run rule as the other breakpoint edits.
                if (m_shared.State == CyGdbMode.Paused || m_shared.State == CyGdbMode.Run)
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr DeleteAllBreakpoints<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            // Delegates with breakpoint number -1, so it has the same state rules as
            // DeleteBreakpoint.
            return DeleteBreakpoint(-1, cb, client);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="number"></param>
        /// <param name="condition"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr SetBreakpointCondition<Tclient>(
            int number,
            string condition,
            NoReturnReply<Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            // Changes the condition of an existing breakpoint by number, as opposed to the
            // condition step chained when creating one.
            CyGdbBreakCondition<Tclient> cmd = new CyGdbBreakCondition<Tclient>(number,
                condition,
                cb,
                client);
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused || m_shared.State == CyGdbMode.Run)
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="number"></param>
        /// <param name="count"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr SetBreakpointAfterCount<Tclient>(
            int number,
            uint count,
            NoReturnReply<Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            // Changes the ignore count of an existing breakpoint by number; allowed while running
            // like the other edits.
            CyGdbBreakCount<Tclient> cmd = new CyGdbBreakCount<Tclient>(number,
                count,
                cb,
                client);
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused || m_shared.State == CyGdbMode.Run)
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr GetBreakpointList<Tclient>(ReturnedDataReply<CyReturnedBreakpointInfo, Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbBreakListCommand<Tclient> cmd = new CyGdbBreakListCommand<Tclient>(cb, client);
            lock (m_sharedLock)
            {
                // Listing, unlike editing, needs Paused with no RUN pending.
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="target"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr SetTarget<Tclient>(string target, NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            // Queued like the other paused-only commands; the target string is passed through as
            // given.
            CyGdbSetTargetCommand<Tclient> cmd = new CyGdbSetTargetCommand<Tclient>(target, cb, client);
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Load<Tclient>(NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            // Needs Paused with no RUN pending, like SetTarget.
            CyGdbLoadCommand<Tclient> cmd = new CyGdbLoadCommand<Tclient>(cb, client);
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="address"></param>
        /// <param name="data"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr ReadMemory<Tclient>(ulong address,
            byte[] data,
            ReturnedDataReply<CyReturnedMemory, Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbReadMemoryCommand<Tclient> cmd =
                new CyGdbReadMemoryCommand<Tclient>(address, data, cb, client);

            lock (m_sharedLock)
            {
                // Memory reads need the target paused with no RUN pending.
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }

            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="address"></param>
        /// <param name="data"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr WriteMemory<Tclient>(ulong address,
            byte[] data,
            ReturnedDataReply<CyReturnedMemory, Tclient> cb,
            Tclient client)
        {
            // One write command per four bytes, rounding up: 10 bytes give (10+3)/4 = 3 commands
            // of 4, 4 and 2 bytes.
            CyGdbWriteMemoryCommand<Tclient>[] commands =
                new CyGdbWriteMemoryCommand<Tclient>[(data.Length + 3) / 4];
            CyGdbWriteMemoryCommand<Tclient> command;

            CyErr ret = CyErr.Ok;
            int dindex = 0;
            uint len = 0;
            uint value = 0;
            ulong addressStart = address;

            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                {
                    while (dindex < data.Length)
                    {
                        // Bytes are packed little-endian into value, so bytes 11 22 33 give
                        // 0x00332211 with len 3.
                        len = (uint)Math.Min(data.Length - dindex, sizeof(uint));
                        value = data[dindex++];
                        if (len >= 2)
                            value |= ((uint)data[dindex++] << 8);
                        if (len >= 3)
                            value |= ((uint)data[dindex++] << 16);
                        if (len == 4)
                            value |= ((uint)data[dindex++] << 24);
                        // dindex has already moved past this group, so (dindex-1)/4 is the group's
                        // slot; after the third group of 10 bytes dindex is 10 and the slot is 2.
                        command = commands[(dindex - 1) / 4] =
                            new CyGdbWriteMemoryCommand<Tclient>(address, value, len, cb, client);
                        // The address moves on by four per group, including the last group when it
                        // is shorter.
                        address += sizeof(uint);
                        command.PartOfChain = true;
                        // Only the first group starts the chain, as the address has then moved
                        // exactly four past the start, and only the group that uses the last byte
                        // ends it.
                        command.StartOfChain = (addressStart + sizeof(uint) == address);
                        command.EndOfChain = (dindex == data.Length);
                        // Each command also carries the overall start address and the whole
                        // buffer.
                        command.Address = addressStart;
                        command.Data = data;
                    }
                    // An empty data array gives an empty command array, so nothing is queued and
                    // only the writer is pulsed.
                    QueueCommands(commands);
                }
                else
                {
                    // This error is built directly, so the state name has no -WillRun suffix,
                    // unlike GenerateInvalidStateError.
                    ret = new CyErr(string.Format(resource.MiInvalidState,
                        CyGdbCommandType.DATA_WRITE,
                        m_shared.State.ToString("F")));
                }
            }

            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr GetCallStack<Tclient>(ReturnedDataReply<CyReturnedCallStack, Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbGetCallStackCommand<Tclient> trace;
            CyGdbGetStackArgsCommand<Tclient> values;

            lock (m_sharedLock)
            {
                // Frame list first, then the arguments for the current thread and frame; the
                // arguments command is given the frame-list command so it can combine both into
                // the one reply.
                trace = new CyGdbGetCallStackCommand<Tclient>(m_shared.Thread, cb, client);
                values = new CyGdbGetStackArgsCommand<Tclient>(m_shared.Thread, m_shared.Frame, cb, client);
                trace.StartOfChain = true;
                trace.PartOfChain = true;
                values.EndOfChain = true;
                values.PartOfChain = true;
                values.StackCommand = trace;
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommands(new CyGdbCommand[] { trace, values });
                else
                    ret = GenerateInvalidStateError(trace);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr GetGlobals<Tclient>(ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            // When the command sent is the info variables console command, ReadFromStream replaces
            // its result record with the gathered console lines held in m_globals.
            CyGdbGetGlobalsCommand<Tclient> cmd = new CyGdbGetGlobalsCommand<Tclient>(cb, client);
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }

            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr GetLocals<Tclient>(ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbGetLocalsCommand<Tclient> cmd;
            lock (m_sharedLock)
            {
                // Locals are read for the thread and frame current at the time of this call.
                cmd = new CyGdbGetLocalsCommand<Tclient>(m_shared.Thread, m_shared.Frame, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }

            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr GetStackFrame<Tclient>(ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbStackInfoFrameCommand<Tclient> cmd;
            lock (m_sharedLock)
            {
                // Reads the frame selected through SetStackFrame, or frame 0 after a stop.
                cmd = new CyGdbStackInfoFrameCommand<Tclient>(m_shared.Thread, m_shared.Frame, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="frame"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr SetStackFrame<Tclient>(int thread, int frame, NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            lock (m_sharedLock)
            {
               // Only stores the thread and frame used by commands built later; nothing is sent to
               // GDB, and any stop resets Frame to 0.
               m_shared.Thread = thread;
               m_shared.Frame = frame;
            }
            // The callback runs synchronously on the caller's thread, with Ok, and only when one
            // is given.
            if (cb != null)
            {
                cb(CyErr.Ok, client);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="expression"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr VarCreate<Tclient>(string expression, ReturnedDataReply<CyReturnedVariableType, Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbVarCreateCommand<Tclient> cmd;
            lock (m_sharedLock)
            {
                // The creation command reads thread and frame under the lock; GetSizeCommand and
                // GetAddressCommand below read them outside it.
                cmd = new CyGdbVarCreateCommand<Tclient>(expression, m_shared.Thread, m_shared.Frame, cb, client);
            }

            // when creating a variable object we also automatically get its address and size.  say we gave it aa the 
            // expression
            // using -var-create test aa
            // we would get back
            // address=0x420e018
            // name=test
            // numchild=0
            // size=4
            // type=int
            // 
            // see section 14.11.4 of the gdb documentation for the gdb/mi interpreter
            CyGdbEvaluateExpressionCmd<Tclient> size = GetSizeCommand(expression, cb, client);
            CyGdbEvaluateExpressionCmd<Tclient> addr = GetAddressCommand(expression, cb, client);
            // Sent as sizeof, then address, then var-create; the var-create command holds the
            // other two so it can attach their results, which is why it ends the chain.
            cmd.SizeCommand = size;
            cmd.AddrCommand = addr;
            size.StartOfChain = true;
            size.PartOfChain = true;
            addr.PartOfChain = true;
            cmd.PartOfChain = true;
            cmd.EndOfChain = true;

            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommands(new CyGdbCommand[] { size, addr, cmd });
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="name"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr VarDelete<Tclient>(string name, NoReturnReply<Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            // Deletes a variable object by name; paused-only like the other variable commands.
            CyGdbVarDeleteCommand<Tclient> cmd = new CyGdbVarDeleteCommand<Tclient>(name, cb, client);
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="varName"></param>
        /// <param name="backendName"></param>
        /// <param name="sizeAddr"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr VarGetData<Tclient>(string varName,
            string backendName,
            bool sizeAddr,
            ReturnedDataReply<CyReturnedValueType, Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            List<CyGdbCommand> cmds = new List<CyGdbCommand>();
            // The chain is attributes, evaluate, the optional sizeof and address, then list
            // children; the list command ends it and is given the earlier commands so it can read
            // their results.
            CyGdbVarShowAttributesCommand<Tclient> show = new CyGdbVarShowAttributesCommand<Tclient>(backendName, cb, client);
            CyGdbVarEvaluateExpressionCommand<Tclient> eval = new CyGdbVarEvaluateExpressionCommand<Tclient>(backendName, cb, client);
            CyGdbVarListChildrenCommand<Tclient> list = new CyGdbVarListChildrenCommand<Tclient>(backendName, cb, client);
            show.StartOfChain = true;
            show.PartOfChain = true;
            eval.PartOfChain = true;
            cmds.Add(show);
            cmds.Add(eval);

            // only some of the global variable information needs to be size and address
            // normally for children these are not necessary. see comment in VarCreate
            // for an example of the -var-create output
            if (sizeAddr)
            {
                CyGdbEvaluateExpressionCmd<Tclient> size = GetSizeCommand(varName, cb, client);
                size.PartOfChain = true;
                list.SizeCommand = size;
                cmds.Add(size);

                CyGdbEvaluateExpressionCmd<Tclient> addr = GetAddressCommand(varName, cb, client);
                addr.PartOfChain = true;
                list.AddrCommand = addr;
                cmds.Add(addr);
            }

            list.AttrCommand = show;
            list.EvalCommand = eval;
            list.PartOfChain = true;
            list.EndOfChain = true;
            cmds.Add(list);
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommands(cmds);
                else
                    ret = GenerateInvalidStateError(eval);
            }

            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="exprOrType"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Ptype<Tclient>(string exprOrType, ReturnedDataReply<string, Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbPtypeCommand<Tclient> cmd;
            lock (m_sharedLock)
            {
                // Queued as a one-element batch, which behaves the same as QueueCommand.
                cmd = new CyGdbPtypeCommand<Tclient>(exprOrType, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommands(new CyGdbCommand[] { cmd });
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="expr"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr EvaluateExpression<Tclient>(string expr,
            ReturnedDataReply<CyReturnedData, Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbEvaluateExpressionCmd<Tclient> cmd;

            lock (m_sharedLock)
            {
                // The fourth argument is true here, while Restart, GetSizeCommand and
                // GetAddressCommand build evaluations with false.
                cmd = new CyGdbEvaluateExpressionCmd<Tclient>(expr,
                    m_shared.Thread,
                    m_shared.Frame,
                    true, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="name"></param>
        /// <param name="expr"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr VarSetValue<Tclient>(string name,
            string expr,
            ReturnedDataReply<CyReturnedVariableList, Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            // The assignment is followed by an update whose reply goes to the same callback, so
            // the caller receives the variable list from the update.
            CyGdbVarAssignCommand<Tclient> assign = new CyGdbVarAssignCommand<Tclient>(name, expr, cb, client);
            CyGdbVarUpdateCommand<Tclient> update = new CyGdbVarUpdateCommand<Tclient>(cb, client);
            assign.StartOfChain = true;
            assign.PartOfChain = true;
            update.PartOfChain = true;
            update.EndOfChain = true;
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommands(new CyGdbCommand[] { assign, update });
                else
                    ret = GenerateInvalidStateError(assign);
            }
            return ret;
        }
        /// <summary>
        /// Changed registers are fetched first; the update command holds that command so it can use
        /// its result when it replies.
        /// </summary>
        public CyErr VarUpdate<Tclient>(ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbGetChangedRegistersCmd<Tclient> regsCmd = new CyGdbGetChangedRegistersCmd<Tclient>(cb, client);
            CyGdbVarUpdateCommand<Tclient> cmd = new CyGdbVarUpdateCommand<Tclient>(cb, client);
            cmd.RegistersCommand = regsCmd;
            regsCmd.StartOfChain = true;
            regsCmd.PartOfChain = true;
            cmd.PartOfChain = true;
            cmd.EndOfChain = true;
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommands(new CyGdbCommand[] { regsCmd, cmd });
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr GetExecLocation<Tclient>(ReturnedDataReply<CyReturnedExecLocation, Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            CyGdbExecLocationCommand<Tclient> cmd;
            lock (m_sharedLock)
            {
                // Captures the current thread when built, like the stepping commands.
                cmd = new CyGdbExecLocationCommand<Tclient>(m_shared.Thread, cb, client);
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="source"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr Disassemble<Tclient>(ulong start,
            ulong end, bool source,
            ReturnedDataReply<CyReturnedDisassembly, Tclient> cb,
            Tclient client)
        {
            CyErr ret = CyErr.Ok;
            // The address range and the source flag are passed through to the command unchanged.
            CyGdbDisassembleCommand<Tclient> cmd =
                new CyGdbDisassembleCommand<Tclient>(start, end, source, cb, client);
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommand(cmd);
                else
                    ret = GenerateInvalidStateError(cmd);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        public CyErr GetRegisters<Tclient>(ReturnedDataReply<CyReturnedRegisters, Tclient> cb, Tclient client)
        {
            CyErr ret = CyErr.Ok;
            // Register names first, then values; the values command is given the names command so
            // it can pair the two.
            CyGdbGetRegisterNamesCommand<Tclient> cmd1 = new CyGdbGetRegisterNamesCommand<Tclient>(cb, client);
            CyGdbGetRegistersCommand<Tclient> cmd2 = new CyGdbGetRegistersCommand<Tclient>(cb, client);
            cmd1.StartOfChain = true;
            cmd1.PartOfChain = true;
            cmd2.PartOfChain = true;
            cmd2.EndOfChain = true;
            cmd2.NamesCommand = cmd1;
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                    QueueCommands(new CyGdbCommand[] { cmd1, cmd2 });
                else
                    ret = GenerateInvalidStateError(cmd2);
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="monCmd"></param>
        /// <returns></returns>
        public CyErr MonitorCommand(CyPipeCmd monCmd)
        {
            // The reply lambda turns the outcome into a result-or-error for the pipe command: the
            // collected output on success, the error otherwise.
            CyGdbMonitorCommand cmd = new CyGdbMonitorCommand(monCmd.CommandString,
                (e, output) => monCmd.ParseReply(e.IsOk ? new CyRsltOrErr<string>(output) : new CyRsltOrErr<string>(e)));
            CyErr ret;

            lock (m_sharedLock)
            {
                ret = CyErr.Ok;
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                {
                    QueueCommand(cmd);
                }
                else
                {
                    ret = GenerateInvalidStateError(cmd);
                }
            }

            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <param name="instr"></param>
        /// <returns></returns>
        public CyErr GenericCommand<Tclient>(ReturnedDataReply<CyReturnedData, Tclient> cb, Tclient client, string instr)
        {
            CyErr ret = CyErr.Ok;
            // While a generic command awaits its reply, ReadFromStream hands it every stdout line
            // through AddOutput; that check compares generic type names, so it matches any
            // Tclient.
            CyGdbGenericCommand<Tclient> command = new CyGdbGenericCommand<Tclient>(instr, cb, client);
            lock (m_sharedLock)
            {
                if (m_shared.State == CyGdbMode.Paused && !WillRun())
                {
                    QueueCommand(command);
                }
                else
                {
                    ret = GenerateInvalidStateError(command);
                }
            }

            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <typeparam name="Tdata"></typeparam>
        /// <param name="expression"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        private CyGdbEvaluateExpressionCmd<Tclient> GetSizeCommand<Tclient, Tdata>(string expression,
            ReturnedDataReply<Tdata, Tclient> cb, Tclient client)
        {
            ZalroVio.SuppressUnused(cb);
            // Wraps the expression in sizeof(...), so buf[2] gives sizeof(buf[2]); cb is not used,
            // and with a null callback the result is read by the command that holds this one.
            return new CyGdbEvaluateExpressionCmd<Tclient>("sizeof(" + expression + ")",
                    m_shared.Thread,
                    m_shared.Frame,
                    false,
                    null,
                    client);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <typeparam name="Tclient"></typeparam>
        /// <typeparam name="Tdata"></typeparam>
        /// <param name="expression"></param>
        /// <param name="cb"></param>
        /// <param name="client"></param>
        /// <returns></returns>
        private CyGdbEvaluateExpressionCmd<Tclient> GetAddressCommand<Tclient, Tdata>(string expression,
            ReturnedDataReply<Tdata, Tclient> cb, Tclient client)
        {
            ZalroVio.SuppressUnused(cb);
            // Prefixes &, so counter becomes &counter; as with the size helper, the result is read
            // by the holding command.
            return new CyGdbEvaluateExpressionCmd<Tclient>("&" + expression,
                    m_shared.Thread,
                    m_shared.Frame,
                    false,
                    null,
                    client);
        }
        /// <summary>
        /// 
        /// </summary>
        private void StdoutReaderThread()
        {
            Stream strm;
            lock (m_sharedLock)
            {
                // The stream is taken under the lock; when started from Connect this waits until
                // Connect releases the lock.
                strm = m_shared.GdbProcess.StandardOutput;
            }
            try
            {
                using (StreamReader rdr = new StreamReader(strm))
                {
                    ReadFromStream(rdr);
                }
            }
            catch (Exception)
            {
                // Any failure outside ReadFromStream's own catch ends the whole session through
                // Disconnect.
                Disconnect();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        private void StderrReaderThread()
        {
            Stream strm;
            lock (m_sharedLock)
            {
                // Stderr lines go through the same parser as stdout, so they share the queues, the
                // log and the state.
                strm = m_shared.GdbProcess.StandardError;
            }
            try
            {
                using (StreamReader rdr = new StreamReader(strm))
                {
                    ReadFromStream(rdr);
                }
            }
            catch (Exception)
            {
                Disconnect();
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="rdr"></param>
        private void ReadFromStream(StreamReader rdr)
        {
            string line;
            try
            {
                // Runs until the stream ends with null or is disposed; each line is handled fully
                // under the shared lock, so parsing and the callbacks it calls are serialized with
                // the other reader and the writer.
                while ((line = rdr.ReadLine()) != null)
                {
                    string unEscape;
                    lock (m_sharedLock)
                    {
                        // Every line is logged as a response before it is classified.
                        AppendToLog(line, true);

                        // An awaiting generic command gets every raw line, including prompts and
                        // its own result record.
                        if (m_shared.RespQueue.Count > 0 &&
                            m_shared.RespQueue[0].GetType().Name == typeof(CyGdbGenericCommand<string>).Name)
                        {
                            m_shared.RespQueue[0].AddOutput(line);
                        }

                        // Empty lines are kept as console output, and testing length first keeps
                        // line[0] below in range.
                        if (line.Length == 0)
                        {
                            m_consoleOutput.Add(line);
                        }
                        else if (line.StartsWith(GdbPrompt))
                        {
                            // Only the first prompt after Connect changes anything; later prompts
                            // are ignored.
                            if (m_shared.State == CyGdbMode.Init)
                            {
                                m_shared.State = CyGdbMode.Paused;
                                Monitor.PulseAll(m_sharedLock);
                            }
                        }
                        else
                        {
                            switch (line[0])
                            {
                                case IDNET_RESULT_RECORD:
                                    {
                                        // This exact error record is skipped entirely: no awaited
                                        // command is popped and the writer is not pulsed.
                                        if (line == @"^error,msg=""Quit (expect signal SIGINT when the program is resumed)""")
                                            break;

                                        // For info variables the result record itself is ignored;
                                        // the gathered console lines, prefixed with done, are
                                        // parsed as the reply instead.
                                        if (m_shared.RespQueue.Count > 0 &&
                                            m_shared.RespQueue[0].CommandString == "-interpreter-exec console \"info variables\"")
                                        {
                                            ParseResultRecord(m_globals);
                                            m_globals = "done,";
                                        }
                                        else
                                        {
                                            ParseResultRecord(line.Substring(1));
                                        }
                                    }
                                    break;
                                // Exec async records such as *stopped and *running go to
                                // ParseOutOfBand without the marker.
                                case '*':
                                    {
                                        ParseOutOfBand(line.Substring(1));
                                    }
                                    break;
                                case IDENT_STREAM_CONSOLE:
                                    {
                                        // Console lines are gathered for globals with the ~ marker
                                        // and quotes kept, and also stored as console output
                                        // without the marker.
                                        if (m_shared.RespQueue.Count > 0 &&
                                            m_shared.RespQueue[0].CommandString == "-interpreter-exec console \"info variables\"")
                                        {
                                            m_globals += line;
                                        }
                                        m_consoleOutput.Add(line.Substring(1));
                                        if (line.Contains(GDBError))
                                        {
                                            ProcessGDBCrash(resource.MiErrorMessage,
                                                line);
                                        }
                                    }
                                    break;
                                case IDENT_STREAM_LOG:
                                    {
                                        // Log stream text is unescaped and given to whichever
                                        // command awaits a reply.
                                        if (m_shared.RespQueue.Count > 0)
                                        {
                                            m_shared.RespQueue[0].AddOutput(ZalroVioUtil.UnescapeCString(line.Substring(1)));
                                        }

                                        // A log line echoing a stopped record is handled as a real
                                        // stop: Substring(3, Length-4) removes the &"* prefix and
                                        // the closing quote, then every backslash is stripped.
                                        if (line.StartsWith(@"&""*stopped"))
                                        {
                                            ParseOutOfBand(line.Substring(3, line.Length - 4).Replace(@"\", ""));
                                        }
                                        else if (line.StartsWith(@"&""Error"))
                                        {
                                            // Error text has its quotes and escaped newlines
                                            // removed and is shown in the debug message window on
                                            // the UI thread through BeginInvoke.
                                            string message = line.Substring(1).Replace(@"""", "").Replace(@"\n", "");
                                            CyApp.Current.BeginInvoke(new Action(() =>
                                                {
                                                    GarneZaPlugin.GetAppPlugin().
                                                        DebugMessageMgr.Write(message);
                                                }));
                                        }
                                    }
                                    break;
                                case IDENT_STREAM_TARGET:
                                    {
                                        // Target output is unescaped before being kept as console
                                        // output.
                                        unEscape = ZalroVioUtil.UnescapeCString(line.Substring(1));
                                        m_consoleOutput.Add(unEscape);
                                    }
                                    break;
                                case IDENT_ASYNC_NOTIFY:
                                    {
                                        // Notify records are passed whole, marker included, since
                                        // ParseNotification matches on the leading =.
                                        ParseNotification(line);
                                    }
                                    break;
                                // Status records marked '+' and any other unknown first character
                                // are reported as unrecognized output.
                                default:
                                    {
                                        string message = "Unrecognized GDB output: " + line;
                                        CyApp.Current.BeginInvoke(new Action(() =>
                                            {
                                                GarneZaPlugin.GetAppPlugin().
                                                    DebugMessageMgr.Write(message);
                                            }));
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // An error was occurred while reading from the stream, which likely means that the stream
                // was closed before the end of the stream was hit. It may be due to cleanup during disconnect
                // from GDB.
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="result"></param>
        private void ParseOutOfBand(string result)
        {
            string stopped, rest;
            // Splits stopped,reason="breakpoint-hit",bkptno="1" into stopped and
            // reason="breakpoint-hit",bkptno="1".
            SplitOnFirstComma(result, out stopped, out rest);

            if (stopped == OutOfBandStopped)
            {
                lock (m_sharedLock)
                {
                    // Every stop moves to Paused and resets Frame to 0, so later frame-based
                    // commands start from frame 0.
                    m_shared.State = CyGdbMode.Paused;
                    m_shared.Frame = 0;
                    // An interrupt in the response queue is answered by this stop rather than by a
                    // result record, so it is removed here.
                    if (m_shared.RespQueue.Count > 0 &&
                        m_shared.RespQueue[0].CommandType == CyGdbCommandType.INTERRUPT)
                    {
                        m_shared.RespQueue.RemoveAt(0);
                    }
                }
                CyGdbResult gdbResult = new CyGdbResult();
                CyErr err = gdbResult.Parse(rest);
                // Callbacks are skipped when ShouldSkipCallback sees a pending resume, unless the
                // record carries exit-code; skipped or unparsable stops only pulse the writer.
                if (err.IsOk && (!ShouldSkipCallback() || gdbResult.Contains("exit-code")))
                {
                    if (gdbResult.IsString("reason"))
                    {
                        string reason = gdbResult["reason"].String;
                        if (reason == StoppedExitedNormally)
                        {
                            if (m_completeCB != null)
                            {
                                lock (m_sharedLock)
                                {
                                    // Checked again under the lock, since Dispose clears it under the same lock.
                                    if (m_completeCB != null)
                                        m_completeCB();
                                }
                            }
                        }
                        else if (reason == StoppedBreakpointHit ||
                                 reason == StoppedLocationReached ||
                                 reason == StoppedEndSteppingRange ||
                                 reason == StoppedFunctionFinished ||
                                 reason == StoppedWatchpointHit ||
                                 reason == StoppedAccessWatchpoint ||
                                 reason == StoppedReadWatchpoint)
                        {
                            // Breakpoint, watchpoint, location and stepping stops are all reported
                            // through the breakpoint callback, which receives the specific reason
                            // in bp.Reason.
                            ProcessBreakpointHit(gdbResult);
                        }
                        else if (reason == StoppedWatchpointScope)
                        {
                            // Leaving a watchpoint's scope is reported the same way, with
                            // WATCH_SCOPE as the reason.
                            ProcessBreakpointHit(gdbResult);
                        }
                        else if (reason == StoppedSignal)
                        {
                            // Signal stops go to the signal callback instead of the breakpoint
                            // callback.
                            ProcessSignalHit(gdbResult);
                        }
                        else
                        {
                            // Any other reason is reported through the error callback, formatted
                            // with the exit-code field of the record.
                            ProcessGDBCrash(string.Format(resource.MiProgramExitMessage,
                                gdbResult["exit-code"].String), gdbResult.ToString());
                        }
                    }
                    else if (rest != string.Empty)
                    {
                        // A stop record with fields but no reason is still reported as a hit, with
                        // reason BREAKPOINT.
                        ProcessBreakpointHit(gdbResult);
                    }
                }
                else
                {
                    lock (m_sharedLock)
                    {
                        // Wakes the writer so queued commands can proceed after a stop that raised
                        // no callback.
                        Monitor.PulseAll(m_sharedLock);
                    }
                }
            }
            else if (stopped == OutOfBandRunning)
            {
                // this should all be handled by the cmd objects
            }
        }

        /// <summary>
        /// Process a notify (a '=') string.
        /// </summary>
        /// <param name="line"></param>
        private void ParseNotification(string line)
        {
            // On GDB 7.1, gdb will accept a remote connection and forcibly terminate itself
            // without necessarily giving a connecting tool a chance to determine what's
            // going on. Therefore, the exit notification is intercepted here.
            if (Regex.IsMatch(line, @"^=thread-(group-)?exited,", RegexOptions.Compiled|RegexOptions.ExplicitCapture))
            {
                // thread-group-exited will occur on GDB 7.2 and above; thread-exited
                // occurs on earlier versions.
                //
                // login may succeed but the connection might be refused anyway, e.g.
                // if a user has a debugger connected already
                // I need to artificially trigger the ErrorCB and disconnect
                ProcessGDBCrash("Target disconnected", line);
                // Disconnect follows the error callback, so the callback runs while the session is
                // still marked connected.
                Disconnect();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="message"></param>
        private void ProcessGDBCrash(string message, string logDetails)
        {
            // Tested once without the lock to skip locking when no callback is set, then again
            // under it because Dispose may clear it in between.
            if (m_errorCB != null)
            {
                lock (m_sharedLock)
                {
                    if (m_errorCB != null)
                        m_errorCB(message, logDetails);
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="result"></param>
        private void ProcessSignalHit(CyGdbResult result)
        {
            string signal = string.Empty;
            CyGdbResult frame = null;
            // Starts as DATA_ERROR and stays so when the record has no frame; signal stays empty
            // without signal-name.
            CyReturnedBreakPoint bp = CyReturnedBreakPoint.DATA_ERROR;

            if (result.IsString("signal-name"))
            {
                signal = result["signal-name"].String;
            }
            if (result.IsResult("frame"))
            {
                frame = result["frame"].Result;
                // Signal stops carry no breakpoint number, so the frame is parsed with a null tag.
                bp = ParseFrame(frame, null);
            }
            if (m_signalCB != null)
            {
                lock (m_sharedLock)
                {
                    if (m_signalCB != null)
                        m_signalCB(signal, bp);
                }
            }

            lock (m_sharedLock)
            {
                // Pulsed after the callback so the writer can go on with queued commands.
                Monitor.PulseAll(m_sharedLock);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
            Justification = "Invalid error, frame is already checked for validity.")]
        private CyReturnedBreakPoint ParseFrame(CyGdbResult frame, object tag)
        {
            // Defaults mark missing fields: address ulong.MaxValue, line -1, empty file and
            // function. fullname is taken over file when both are present.
            ulong addr = ulong.MaxValue;
            string file = string.Empty;
            string func = string.Empty;
            int line = -1;

            if (frame.IsString("func"))
            {
                func = frame["func"].String;
            }
            if (frame.IsInteger("line"))
            {
                line = frame["line"].Integer;
            }
            if (frame.IsHexUlong("addr"))
            {
                addr = frame["addr"].HexUlong;
            }
            if (frame.IsString("fullname"))
            {
                file = frame["fullname"].String;
            }
            else if (frame.IsString("file"))
            {
                file = frame["file"].String;
            }

            return new CyReturnedBreakPoint(file, line, addr, func, tag);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="result"></param>
        private void ProcessBreakpointHit(CyGdbResult result)
        {
            CyReturnedBreakPoint bp = CyReturnedBreakPoint.DATA_ERROR;
            object tag = null;

            // The breakpoint number becomes the tag, taken from the first present of bkptno,
            // wpt.number, hw-awpt.number, hw-rwpt.number and wpnum; bkptno="3" gives tag 3.
            if (result.IsInteger("bkptno"))
            {
                tag = result["bkptno"].Integer;
            }
            else if (result.IsResult("wpt") && result["wpt"].Result.IsInteger("number"))
            {
                tag = result["wpt"].Result["number"].Integer;
            }
            else if (result.IsResult("hw-awpt") && result["hw-awpt"].Result.IsInteger("number"))
            {
                tag = result["hw-awpt"].Result["number"].Integer;
            }
            else if (result.IsResult("hw-rwpt") && result["hw-rwpt"].Result.IsInteger("number"))
            {
                tag = result["hw-rwpt"].Result["number"].Integer;
            }
            else if(result.IsInteger("wpnum"))
            {
                tag = result["wpnum"].Integer;
            }

            // Without a frame field, the DATA_ERROR value is what gets reported.
            if (result.IsResult("frame"))
            {
                bp = ParseFrame(result["frame"].Result, tag);
            }

            // Reasons not listed, including access and read watchpoint triggers, map to STEP; a
            // record without reason maps to BREAKPOINT.
            if (result.IsString("reason"))
            {
                switch (result["reason"].String)
                {
                    case StoppedExitedNormally: bp.Reason = CyBreakReason.FINISHED; break;
                    case StoppedBreakpointHit: bp.Reason = CyBreakReason.BREAKPOINT; break;
                    case StoppedWatchpointHit: bp.Reason = CyBreakReason.WATCH; break;
                    case StoppedWatchpointScope: bp.Reason = CyBreakReason.WATCH_SCOPE; break;
                    case StoppedLocationReached: bp.Reason = CyBreakReason.SET_REACHED; break;
                    case StoppedSignal: bp.Reason = CyBreakReason.SIGNAL; break;
                    case StoppedEndSteppingRange: bp.Reason = CyBreakReason.RANGE_STEPPING_FINISHED; break;
                    case StoppedFunctionFinished: bp.Reason = CyBreakReason.FUNCTION_FINISHED; break;
                    default: bp.Reason = CyBreakReason.STEP; break;
                }
            }
            else
            {
                bp.Reason = CyBreakReason.BREAKPOINT;
            }
            // Tested without the lock, then again under it, because Dispose clears the callback
            // under that lock.
            if (m_breakpointCB != null)
            {
                lock (m_sharedLock)
                {
                    if (m_breakpointCB != null)
                        m_breakpointCB(bp);
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="result"></param>
        private void ParseResultRecord(string result)
        {
            CyGdbCommand cmd;
            lock (m_sharedLock)
            {
                // A result record with nothing awaiting a reply is dropped, but for an error after
                // a resume's ^running: gdb could not insert the breakpoints it runs or steps with,
                // so the target stays where it was and no *stopped follows. That stop is reported
                // from the current frame.
                if (m_shared.RespQueue.Count == 0)
                {
                    if (m_shared.State == CyGdbMode.Run && result.StartsWith(ResultRecordError + ","))
                    {
                        m_shared.State = CyGdbMode.Paused;
                        m_shared.Frame = 0;
                        // The frame query's reply goes to ResumeFailed with the text after
                        // "error," as its tag, so error,msg="Cannot insert breakpoint" passes
                        // msg="Cannot insert breakpoint".
                        QueueCommand(new CyGdbStackInfoFrameCommand<string>(m_shared.Thread, 0, ResumeFailed, result.Substring(ResultRecordError.Length + 1)));
                    }
                    return;
                }

                // The oldest awaited command is the one this result answers; the writer sends only
                // when the response queue is empty, so normally just one is waiting.
                cmd = m_shared.RespQueue[0];
                m_shared.RespQueue.RemoveAt(0);

                // response data is stored here easier to get the response and the data together then 
                // process them.
                ParseResult(cmd, result, m_consoleOutput);

                // Lets the writer send the next command now that the response queue has emptied.
                Monitor.PulseAll(m_sharedLock);
            }
            // Cleared only after a result reaches a command; on the early return above, the
            // console lines carry over to the next result.
            m_consoleOutput.Clear();
        }

        /// <summary>
        /// Shows the error of a resume that failed and reports the frame the target stays in as a
        /// stop.
        /// </summary>
        private void ResumeFailed(CyErr err, string error, CyReturnedBreakPoint frame)
        {
            CyGdbResult gdbResult = new CyGdbResult();
            // Shows the msg field when the text parses, otherwise a generic message, on the UI
            // thread.
            string message = gdbResult.Parse(error).IsOk && gdbResult.IsString("msg") ? gdbResult["msg"].String : resource.MiResponseCatchAll;
            CyApp.Current.BeginInvoke(new Action(() => GarneZaPlugin.GetAppPlugin().DebugMessageMgr.Write(message)));
            // Reported as a STEP stop at the current frame, since the target did not move.
            frame.Reason = CyBreakReason.STEP;
            if (m_breakpointCB != null)
            {
                lock (m_sharedLock)
                {
                    if (m_breakpointCB != null)
                        m_breakpointCB(frame);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        private void ParseResult(CyGdbCommand cmd, string response, IList<string> data)
        {
            string type, result;
            SplitOnFirstComma(response, out type, out result);
            // running: the command parses its payload and the state becomes Run, until a later
            // stopped record sets Paused.
            if (type == ResultRecordRunning)
            {
                cmd.ParseResult(result, data);
                lock (m_sharedLock)
                {
                    m_shared.State = CyGdbMode.Run;
                }
            }
            else if (type == ResultRecordDone)
            {
                // Jump is compared by generic type name so any Tclient matches; its done reply
                // sets Paused.
                if (cmd.GetType().Name == typeof(CyGdbJumpCommand<string>).Name)
                {
                    lock (m_sharedLock)
                    {
                        m_shared.State = CyGdbMode.Paused;
                    }
                }
                bool succeeded = cmd.ParseResult(result, data);
                // A failed parse ends the chain only when the command asks for it and later
                // members remain; the last member has nothing after it to drop.
                if (!succeeded && cmd.EndChainOnFailure && cmd.PartOfChain && !cmd.EndOfChain)
                {
                    RemoveChainedCommand();
                }
            }
            else if (type == ResultRecordConnected)
            {
                // this is generated by MI-target-remote
                cmd.ParseResult(result, data);
            }
            else if (type == ResultRecordError)
            {
                CyGdbResult gdbResult = new CyGdbResult();
                CyErr err = gdbResult.Parse(result);
                // An unparsable error payload is reported with the generic message.
                if (err.IsNotOk)
                {
                    CyErr cmdErr = new CyErr(resource.MiResponseCatchAll);
                    cmd.ReportError(cmdErr);
                }
                else
                {
                    string msg = (gdbResult.IsString("msg")) ? gdbResult["msg"].String : resource.MiResponseCatchAll;
                    // An error mentioning SIGINT sets Paused and returns without reporting to the
                    // command or dropping its chain.
                    if (msg.Contains("SIGINT"))
                    {
                        lock (m_sharedLock)
                        {
                            m_shared.State = CyGdbMode.Paused;
                        }
                        return;
                    }
                    cmd.ReportError(new CyErr(msg));
                }
                // Same chain rule as for done: later members are dropped only if this command ends
                // chains on failure and is not the last member.
                if (cmd.PartOfChain && cmd.EndChainOnFailure && !cmd.EndOfChain)
                {
                    RemoveChainedCommand();
                }
            }
            else if (type == ResultRecordExit)
            {
                // An exit reply marks the session unconnected; the awaited command is not called.
                lock (m_sharedLock)
                {
                    m_shared.State = CyGdbMode.UnConnected;
                }
            }
            else
            {
                // An unknown result class is reported to the command as an error naming that
                // class.
                string errorStr = string.Format(resource.MiResponseUnknownResultRecordType, type);
                cmd.ReportError(new CyErr(errorStr));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void RemoveChainedCommand()
        {
            CyGdbCommand cmd;
            lock (m_sharedLock)
            {
                // Drops queued commands from the front while they are chain members, stopping
                // after the one marked EndOfChain; after a failed break, its queued condition and
                // disable steps go while an unrelated command after them stays.
                while (m_shared.CmdQueue.Count > 0 && m_shared.CmdQueue[0].PartOfChain)
                {
                    cmd = m_shared.CmdQueue[0];
                    m_shared.CmdQueue.RemoveAt(0);
                    if (cmd.EndOfChain)
                        break;
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="str"></param>
        /// <param name="o1"></param>
        /// <param name="o2"></param>
        private void SplitOnFirstComma(string str, out string o1, out string o2)
        {
            // No comma puts the whole string in o1 and empty in o2, so "done" gives done and "";
            // only the first comma splits, so "done,a=1,b=2" gives done and a=1,b=2.
            int comma = str.IndexOf(',');
            if (comma == -1)
            {
                o1 = str;
                o2 = string.Empty;
            }
            else
            {
                o1 = str.Substring(0, comma);
                o2 = str.Substring(comma + 1);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private bool ShouldSkipCallback()
        {
            // True when one or more BREAK commands at the front are followed by -exec-continue,
            // such as BREAK, BREAK, continue; the writer builds that shape when adding breakpoints
            // while running, so the stop from its interrupt is not reported.
            bool ret = false;
            if (m_shared.CmdQueue.Count > 1)
            {
                int i = 0;
                while (i < m_shared.CmdQueue.Count && m_shared.CmdQueue[i].CommandType == CyGdbCommandType.BREAK)
                {
                    ++i;
                }
                ret = ((m_shared.CmdQueue.Count > i) && (i > 0) &&
                    m_shared.CmdQueue[i].CommandString.StartsWith("-exec-continue"));
            }
            // Also true when a run is the next command to send, so a stop before it is not
            // reported.
            if (m_shared.CmdQueue.Count > 0 && m_shared.CmdQueue[0].CommandString.StartsWith("-exec-run"))
            {
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// 
        /// </summary>
        private void WriterThread()
        {
            CyGdbCommand cmd;
            byte[] data;

            try
            {
                while (true)
                {
                    lock (m_sharedLock)
                    {
                        // Waits until there is a command and nothing awaits a reply, so commands
                        // go out strictly one at a time; AbortThread is checked only while
                        // waiting.
                        while (m_shared.CmdQueue.Count == 0 || m_shared.RespQueue.Count > 0)
                        {
                            if (m_shared.AbortThread)
                            {
                                return;
                            }

                            Monitor.Wait(m_sharedLock);
                        }

                        cmd = m_shared.CmdQueue[0];
                        m_shared.CmdQueue.RemoveAt(0);

                        bool swap = false;
                        // A breakpoint met while the target runs makes the writer rewrite the
                        // queue: the break goes back to the front, a continue is placed after the
                        // leading interrupt and break commands, and an interrupt is sent now.
                        // Queue [B1, B2, X] with B1 taken becomes [B1, B2, continue, X].
                        if ((cmd.CommandType == CyGdbCommandType.BREAK) &&
                            m_shared.State == CyGdbMode.Run)
                        {
                            // GDB gets mad at us if we send it a command when it is not watching the pipe
                            int i = 0;
                            while (i < m_shared.CmdQueue.Count)
                            {
                                if ((m_shared.CmdQueue[i].CommandType != CyGdbCommandType.INTERRUPT) &&
                                    (m_shared.CmdQueue[i].CommandType != CyGdbCommandType.BREAK))
                                {
                                    break;
                                }
                                ++i;
                            }
                            CyGdbContinueCommand<string> resume =
                                new CyGdbContinueCommand<string>(NoCB<string>, null);
                            m_shared.CmdQueue.Insert(i, resume);
                            m_shared.CmdQueue.Insert(0, cmd);
                            cmd = new CyGdbCtrlCCommand<string>(NoCB<string>, null);
                            swap = true;
                        }
                        if (cmd.CommandType == CyGdbCommandType.INTERRUPT)
                        {
                            // An interrupt awaits the stopped record that answers it only when the
                            // target was running or it was swapped in above; ParseOutOfBand
                            // removes it. Sent while paused, it awaits nothing.
                            if (m_shared.State == CyGdbMode.Run || swap)
                            {
                                m_shared.RespQueue.Add(cmd);
                            }
                            AppendToLog("Ctrl-C", false);
                            m_shared.GdbProcess.SendCtrlC();
                            // Waits up to 600 ms for a pulse, releasing the lock meanwhile so a
                            // reader can handle the stop.
                            Monitor.Wait(m_sharedLock, 600);
                            //allow the response logic to think everything's fine
                            cmd.ParseResult(string.Empty);
                        }
                        else
                        {
                            // log each command
                            AppendToLog(cmd.CommandString, false);

                            // Other commands are written as one ASCII line, where characters
                            // outside ASCII become '?', and are added to the response queue before
                            // being written.
                            data = Encoding.ASCII.GetBytes(cmd.CommandString + "\n");
                            m_shared.RespQueue.Add(cmd);
                            m_shared.GdbProcess.StandardInput.Write(data, 0, data.GetLength(0));
                            m_shared.GdbProcess.StandardInput.Flush();
                        }


                        // Wakes any thread waiting on the lock, including WaitForInitialization
                        // and the writer's own next wait.
                        Monitor.PulseAll(m_sharedLock);
                    }
                }
            }
            catch (Exception)
            {
                // A failure such as a closed input stream ends the session through Disconnect.
                Disconnect();
            }
        }
    }
}
