/*
 * Runs a GDB process for the debugger front end and turns each front-end request into an
 * asynchronous command on CyGdbInterface. Program data comes from readelf and objdump and is
 * cached per ELF path. StartSession then launches GDB and points it either at the simulator or at
 * a stub process piped through a `remote |` target. Each request checks the backend state, wraps
 * the caller's callback and tag in a CyCallbackAssoc, and completes through a shared result
 * callback; these callbacks also update the state, stop location, parent frame address, breakpoint
 * hit counts and variable map. Attach must run before StartSession, because it supplies the lock
 * and the callbacks. Stops reported by GDB pass through BreakPointHit, then a breakpoint-list
 * refresh, and end at the stop callback.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.GDB.MI;
using NorleNo.Common.Debugger.GDB.Stub;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;
using NorleNo.Common.Debugger.GDB.Tools;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.Transport;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using NorleNo.Common.Base.CParser;


namespace NorleNo.Common.Debugger.GDB
{
    /// <summary>
    /// Subclasses supply the reset vector, the ELF machine code, the paths of the GDB tools and the
    /// interrupt commands. Every other operation is shared here and can be overridden.
    /// </summary>
    public abstract class CyGdbBackend : IGarneZaBackend
    {
        /// <summary>
        /// Target-specific interrupt queries; subclasses implement these, typically with their own
        /// GDB or monitor commands, and report through the callback.
        /// </summary>
        public abstract CyErr AreGlobalInterruptsEnabled<T>(CyCommandComplete<bool, T> cb, T tag);
        public abstract CyErr ToggleGlobalInterruptEnable<T>( bool enable, CyCommandComplete<T> cb, T tag );

        /// <summary>
        /// Prefixed to a register name in SetRegisterValue, so register r0 set to 5 becomes the GDB
        /// expression "$r0=5".
        /// </summary>
        protected const String REGISTER_IDENT = "$";
        /// <summary>
        /// MainFunctionName returns this bare symbol unless the ELF also defines ALT_MAIN_SYMBOL
        /// and MAIN_FILENAME resolves to a backend file.
        /// </summary>
        private const String MAIN_SYMBOL = "main";
        private const String ALT_MAIN_SYMBOL = "__main";
        private const String MAIN_FILENAME = "./main.c";
        /// <summary>
        /// Null before StartSession and after EndDebugSession or Detach. CheckState looks only at
        /// m_state, so commands that pass CheckState assume this was created by StartSession.
        /// </summary>
        protected CyGdbInterface m_interface;
        private CyTargetStopped m_stopCb;
        private CySessionTerminated m_termCb;
        private CySessionError m_errCb;
        /// <summary>
        /// CheckState rejects only NoInterface. Callbacks move the state through
        /// InterfaceInitialized, TargetTypeSet or Stopped, TargetLoaded, Running and Stopped as GDB
        /// replies arrive.
        /// </summary>
        private BackendState m_state;
        /// <summary>
        /// Keyed by the expression the front end asked for, or by a child path such as "s.x" or
        /// "arr[2]" built in VarDataCallback2. Each value holds the GDB variable object's name and
        /// type. Cleared when a session ends and when Restart succeeds in stopping GDB on hardware.
        /// </summary>
        private CyDictionary< string, CyReturnedVariableType> m_varMap;
        private CyDataEncoding m_endian;
        /// <summary>
        /// Last known stop location, already formatted without the code-space offset. It is passed
        /// to CheckStepBreakpointNeeded on each step.
        /// </summary>
        private CyReturnedBreakPoint m_stopLoc;
        /// <summary>
        /// Address of the caller's frame minus the code-space debugger offset. Recorded from the
        /// most recent call-stack reply, and 0 when the stack has only one frame.
        /// </summary>
        private UInt64 m_parentAddr;
        /// <summary>
        /// Cached breakpoint list refreshed after every reported stop. GetBreakpointList serves it
        /// directly while it is non-null.
        /// </summary>
        private CyReturnedBreakpointInfo m_breakpointInfo;
        /// <summary>
        /// GDB breakpoint number mapped to times hit, rebuilt from each breakpoint-list refresh.
        /// SetBreakpointHitCount uses it to turn an absolute hit count into an ignore count
        /// relative to hits already taken.
        /// </summary>
        private CyDictionary< Int32, UInt32> m_breakpointHitCounts = new CyDictionary< int, uint >();
        protected ICyDeviceHardware m_hardware;
        /// <summary>
        /// Shared with CyGdbInterface. StartGdb also uses it as the monitor it waits on for the
        /// SetTarget reply.
        /// </summary>
        protected Object m_lock;
        protected ICySupportedTarget m_device;
        private String m_debugFile;
        private IEnumerable< string > m_srcPaths;
        /// <summary>
        /// Parsed ELF data keyed by debug file path, so repeated GetProgramData calls for one file
        /// run readelf and objdump only once. StartSession clears it.
        /// </summary>
        private CyDictionary<String, CyProgramCode> m_programDatas;
        /// <summary>
        /// Temporary breakpoint set by ExecUntil or by a step that needs one. Its BackendData is
        /// filled only after GDB confirms it, and BreakPointHit compares that data against the
        /// actual stop address.
        /// </summary>
        private CyBreakpoint m_tmpBpt;


        /// <summary>
        /// Subclasses provide the target's reset vector address, ELF machine code and tool
        /// executable paths.
        /// </summary>
        protected abstract ulong ResetVectorAddr { get; }
        protected abstract ushort ElfMachineCode { get; }
        protected abstract String GetExePath( NorbeViaExe file );

        /// <summary>
        /// Set by StartSession and cleared by EndDebugSession. File/line breakpoints, Jump,
        /// stepping and MainFunctionName all read it, so those paths expect a session in progress.
        /// </summary>
        protected CyProgramCode ProgramData { get; private set; }

        protected String DebugFile => m_debugFile;

        /// <summary>
        /// Only stores the hardware and creates empty caches. No interface or lock exists until
        /// Attach and StartSession.
        /// </summary>
        protected CyGdbBackend( ICyDeviceHardware hardware )
        {
            m_interface = null;
            m_hardware = hardware;
            m_breakpointInfo = null;
            m_programDatas = new CyDictionary< String, CyProgramCode >( );
            m_varMap = new CyDictionary< String, CyReturnedVariableType >( );
        }

        public virtual String Name => this.GetType( ).FullName;

        public ICyDeviceHardware DeviceHardware => m_hardware;

        /// <summary>
        /// Null when no GDB interface exists.
        /// </summary>
        public String Log => m_interface == null ? null : m_interface.Log;

        public CyDataEncoding Endian => m_endian;

        /// <summary>
        /// add forwards straight to the current interface, so subscribing needs a live session.
        /// Handlers stay on that interface instance and are not moved to one created by a later
        /// StartSession.
        /// </summary>
        public event EventHandler<CyLogChangedEventArgs> OnLogChanged
        {
            add
            {
                m_interface.OnLogChanged += value;
            }
            remove
            {
                if ( m_interface != null )
                {
                    m_interface.OnLogChanged -= value;
                }
            }
        }

        #region Session
        /// <summary>
        /// Records the callbacks and the lock that StartSession and StartGdb will use. No GDB
        /// process is started, and the state stays NoInterface, so target commands fail in
        /// CheckState until StartSession succeeds.
        /// </summary>
        public virtual CyErr Attach( CyTargetStopped stopCb, CySessionTerminated termCb, CySessionError errCb, Object lck )
        {
            m_lock = lck;
            m_stopCb = stopCb;
            m_termCb = termCb;
            m_errCb = errCb;
            m_state = BackendState.NoInterface;

            return CyErr.Ok;
        }

        /// <summary>
        /// Disposes the interface without first sending Disconnect, and without calling the
        /// termination callback. Clearing m_lock means Attach must run again before another
        /// StartSession.
        /// </summary>
        public virtual CyErr Detach( )
        {
            if ( m_interface != null )
                m_interface.Dispose( );
            m_interface = null;
            m_state = BackendState.NoInterface;
            m_lock = null;
            return CyErr.Ok;
        }

        /// <summary>
        /// For a missing file, it returns empty program data and an error, and caches nothing. For
        /// a new file, it parses with readelf first, because objdump receives readelf's file/line
        /// map; the objdump pass also sets m_endian. A parsed result is cached even when some
        /// tables came back empty, and in that case one limited-debug-info message is posted for
        /// each parse.
        /// </summary>
        public virtual CyErr GetProgramData( String debugFile, out CyProgramCode programData )
        {
            CyErr err = CyErr.Ok;
            var symbols = new ZalroVioSymbolData[0];
            var sections = new CyDictionary<String, CyPair<UInt64, UInt64>>( );
            var source = new CyDictionary<String, CyPair<UInt64, Int32>[]>( );
            var disassemblyInfo = new CyDisassembly( );

            if ( String.IsNullOrEmpty( debugFile ) || !File.Exists( debugFile ) )
            {
                programData = new CyProgramCode( disassemblyInfo, source, m_srcPaths, symbols, sections );
                err = new CyErr( "{0} not found", debugFile );
            }
            else if ( !m_programDatas.ContainsKey( debugFile ) )
            {
                // The return value of LoadReadElf is not checked here. Any failure has already
                // been posted as a message, and whatever the parser produced is still used.
                LoadReadElf( debugFile, out symbols, out source, out sections );
                disassemblyInfo = LoadObjDump( debugFile, source, out m_endian );

                programData = new CyProgramCode( disassemblyInfo, source, m_srcPaths, symbols, sections );
                m_programDatas.Add( debugFile, programData );

                // Any one empty table triggers the message. For example, an ELF built without line
                // info still has symbols and sections, but its source map is empty.
                if ( source.Count == 0 || symbols.Length == 0 || sections.Count == 0 )
                {
                    var messageMgr = GarneZaPlugin.GetAppPlugin( ).DebugMessageMgr;
                    messageMgr.WriteLine( resource.GdbLimitedDebugInfo );
                }
            }
            else
            {
                programData = m_programDatas[ debugFile ];
            }

            return err;
        }

        /// <summary>
        /// Clears the cache so the ELF is always re-parsed, stores the device and paths for
        /// Restart, then creates the interface and starts GDB. The error from GetProgramData is not
        /// acted on, so a missing debug file leaves empty program data rather than ending the call.
        /// </summary>
        public virtual CyErr StartSession( ICySupportedTarget device, bool reprogrammed, String debugFile, IEnumerable<String> sourcePaths )
        {
            m_device = device;
            m_debugFile = debugFile;
            m_srcPaths = sourcePaths;
            CyErr err = CyErr.Ok;

            // get program data
            m_programDatas.Clear( );
            // ProgramData is set before any GDB work, so the later breakpoint and jump requests
            // resolve against the ELF just parsed.
            CyProgramCode programData;
            GetProgramData( debugFile, out programData );
            ProgramData = programData;

            // Runs the post-reset initialization only when the device was just reprogrammed and is
            // real hardware; simulation skips it.
            if ( reprogrammed && device != null && !device.Channel.ChannelMgr.IsSimulation )
            {
                err = PostProgramInitialize( device );
            }

            // start session
            if ( err.IsNotOk ) { }
            else if ( device != null )
            {
                // The interface reports stops, exit, errors and signals through the handlers
                // passed here, and it shares m_lock, so Attach must already have been called.
                m_interface = new CyGdbInterface( GetExePath( NorbeViaExe.GDB ), BreakPointHit,
                    DebugSessionComplete, DebugSessionError, SignalHit, m_lock );

                err = StartGdb( m_device, m_debugFile, m_srcPaths );
            }
            else
            {
                err = new CyErr( resource.BackendTargetLost );
            }

            if ( err.IsNotOk )
            {
                // Any failure tears the session down quietly; the termination callback fires only
                // for a StopSession request.
                EndDebugSession( /*notifyTerminated*/ false );
            }

            return err;
        }

        /// <summary>
        /// Connects to GDB and waits up to 20 s for it to initialize. It then queues settings,
        /// issues SetTarget, and blocks on m_lock up to another 20 s until SetTargetCallback
        /// records a result. The returned error is either the callback's error or a timeout.
        /// Restart calls it again on the same interface.
        /// </summary>
        private CyErr StartGdb( ICySupportedTarget device, String debugFile, IEnumerable<String> srcPaths )
        {
            var app = CyApp.GetCurrentApp( );
            // An empty log path is passed when -dbglog is absent.
            var gdbLog = app.ContainsCommandLineArg( "-dbglog" ) ? Path.Combine( Path.GetTempPath( ), "gdb_mi.log" ) : String.Empty;

            CyErr err = m_interface.Connect( gdbLog, debugFile );
            // WaitForInitialization runs only if Connect succeeded; the wait is 20 * 1000 ms,
            // which is 20 seconds.
            if ( err.IsOk )
            {
                // wait for it to initialize
                err = m_interface.WaitForInitialization( 20 * 1000 );
            }

            // The state becomes InterfaceInitialized before the target is set. BreakPointHit does
            // not report stops while the state is still this value.
            if ( err.IsOk )
            {
                // we are connected to gdb
                m_state = BackendState.InterfaceInitialized;

                // set the settings that are specific to gdb
                String gdbTarget;
                // The simulator target uses GDB's built-in "sim" target, so no stub or channel
                // handling is needed.
                if ( m_device is Simulator.CyIssTarget )
                {
                    // we are setting up the debugger to run a simulation
                    gdbTarget = "sim";
                }
                else
                {
                    // if we are debugging a code the stub is needed
                    var stub = GetExePath( NorbeViaExe.STUB );
                    // The stub path gets uniform slashes and make-style escaping, and the
                    // serialized device is escaped as a process argument. The result is "remote |
                    // <stub> -t <target>", which makes GDB spawn the stub and use its standard
                    // streams as the remote link.
                    stub = CyPathUtil.EscapePathForMake( CyPathUtil.MakeSlashesUniform( stub ) );
                    var targetPath = CyProcess.EscapeArgument( device.Serialize );
                    gdbTarget = "remote | " + stub + " -t " + targetPath;
                    if ( app.ContainsCommandLineArg( "-dbglog" ) )
                    {
                        // add logging
                        gdbTarget += " -dbglog";
                        // All of these settings go through Callback, which discards their results,
                        // so a rejected setting does not stop the session.
                        m_interface.GenericCommand<Object>( Callback, null, "set remotelogfile " + Path.Combine( Path.GetTempPath( ), "gdb_rsp.log" ) );
                        m_interface.GenericCommand<Object>( Callback, null, "set debug remote 1" );
                        m_interface.GenericCommand<Object>( Callback, null, "set logging file " + Path.Combine( Path.GetTempPath( ), "gdb_log.log" ) );
                        m_interface.GenericCommand<Object>( Callback, null, "set logging overwrite on" );
                        m_interface.GenericCommand<Object>( Callback, null, "set logging on" );
                        m_interface.GenericCommand<Object>( Callback, null, "set remote hardware-breakpoint-limit " + device.NumBreakpoints );
                        m_interface.GenericCommand<Object>( Callback, null, "set remote hardware-watchpoint-limit " + device.NumWatchpoints );
                    }
                    // These command-line switches are passed straight through to the stub's
                    // arguments.
                    if ( app.ContainsCommandLineArg( "-swdretry" ) )
                    {
                        gdbTarget += " -swdretry";
                    }
                    if ( app.ContainsCommandLineArg( "-.iolog" ) )
                    {
                        gdbTarget += " -.iolog";
                    }
                    if ( app.ContainsCommandLineArg( "-.device" ) || app.ContainsCommandLineArg( "-.devices" ) )
                    {
                        // The loop stops one short of the end so that ++i always reads an existing
                        // value. For example, the args "-.device A -x" append " -.device A", and a
                        // trailing "-.device" with no value is ignored.
                        for ( var i = 0; i < (app.CommandLineArgs.Count - 1); i++ )
                        {
                            if ( app.CommandLineArgs[ i ] == "-.device" )
                            {
                                gdbTarget += " " + app.CommandLineArgs[ i ] + " " + app.CommandLineArgs[ ++i ];
                            }
                            if ( app.CommandLineArgs[ i ] == "-.devices" )
                            {
                                gdbTarget += " " + app.CommandLineArgs[ i ] + " " + app.CommandLineArgs[ ++i ];
                            }
                        }
                    }

                    // we are setting up the debugger to talk to a device
                    m_interface.GenericCommand<Object>( Callback, null, "set charset ASCII" );
                    // GDB reads remotetimeout in seconds, so 1800 allows half an hour per remote
                    // reply.
                    m_interface.GenericCommand<Object>( Callback, null, "set remotetimeout 1800" );

                    // Builds one dir command holding all source paths separated by ';'. For
                    // example, paths a and b give dir "a;b", with slashes escaped. No source paths
                    // give dir "".
                    var srcSb = new StringBuilder( );
                    srcSb.Append( "dir \"" );
                    var first = true;
                    foreach ( var src in srcPaths )
                    {
                        if ( !first )
                        {
                            srcSb.Append( ';' );
                        }
                        else
                        {
                            first = false;
                        }

                        var srcPath = CyPathUtil.MakeSlashesUniform( src );
                        srcPath = CyGdbCommand.EscapeSlashes( srcPath );
                        srcSb.Append( srcPath );
                    }
                    srcSb.Append( "\"" );
                    m_interface.GenericCommand<Object>( Callback, null, srcSb.ToString( ) );

                    // make sure the list of ports and the selected port in DebugHardwareMgr is in sync
                    var mgr = GarneZaPlugin.GetAppPlugin( ).HardwareManager;
                    // The hardware manager releases its target and the channel is unacquired here,
                    // before SetTarget launches the stub that will talk to the device.
                    mgr.ReleaseTarget( );

                    device.Channel.UnacquireChannel( );
                }

                // Filled in by SetTargetCallback; a null Error means no reply yet. A CyErr object
                // is stored even on success, so non-null does not mean failure.
                var setTargetState = new SetTargetState( );
                // apparently it is possible for err to get set to OK and then OK set to false implies the debug thread received the callback and executed SetTargetCallback
                // so we need to lock before setting the data so that we are not dependent on the debug thread
                lock ( m_lock )
                {
                    // The lock is held across SetTarget, and the callback must take the same lock
                    // to record its result. The callback therefore cannot finish until
                    // Monitor.Wait releases the lock, so no reply can be missed between sending
                    // and waiting.
                    err = m_interface.SetTarget( gdbTarget, SetTargetCallback, new CyCallbackAssoc<Object, SetTargetState>( null, setTargetState ) );
                    if ( err.IsOk )
                    {
                        // apparently preferred on multi cores than Thread.Sleep
                        var stopWatch = Stopwatch.StartNew();
                        // Wakes on the callback's PulseAll or every second, and gives up once the
                        // stopwatch passes 20 000 ms.
                        while ( (setTargetState.Error == null) && (stopWatch.ElapsedMilliseconds < 20 * 1000) )
                        {
                            Monitor.Wait( m_lock, 1000 );
                        }

                        if (setTargetState.Error == null)
                        {
                            err = new CyErr("SetTarget timeout");
                        }
                        else
                        {
                            err = setTargetState.Error;
                        }
                    }
                }
            }

            return err;
        }

		/// <summary>
		/// Result holder shared between StartGdb and SetTargetCallback under m_lock.
		/// </summary>
		private class SetTargetState
		{
			public CyErr Error {
				get;
				set;
			}
		}

        /// <summary>
        /// Ends the session only when an interface exists and the state is past NoInterface. It
        /// notifies the termination callback, and always returns Ok whatever EndDebugSession
        /// reports.
        /// </summary>
        public virtual CyErr StopSession( )
        {
            CyErr err = CyErr.Ok;

            if ( m_interface != null && m_state != BackendState.NoInterface )
            {
                // end the gdb session
                EndDebugSession( /*notifyTerminated*/ true );
            }

            return err;
        }
        #endregion

        #region Target
        /// <summary>
        /// Signedness tracked while scanning type specifiers in GetVariableBaseType; UNKNOWN lasts
        /// until char, signed, unsigned or _Bool is seen.
        /// </summary>
        private enum CySigned
        {
            UNKNOWN,
            SIGNED,
            UNSIGNED,
        };

        /// <summary>
        /// On the simulator the program is first loaded, and LoadCallback then starts it with Run.
        /// On hardware the program is already on the device, so execution resumes with Continue. In
        /// both cases PerformRun decides whether to stop at main, stop in place, or just run.
        /// </summary>
        public virtual CyErr Run<Ttag>( CyRunDebugTill runTo, CyCommandComplete<Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );

            if ( m_device is Simulator.CyIssTarget )
            {
                var loadData = new CyPair<CyCallbackAssoc<Ttag>, CyRunDebugTill>( assoc, runTo );
                err = m_interface.Load<CyPair<CyCallbackAssoc<Ttag>, CyRunDebugTill>>( LoadCallback, loadData );
            }
            else
            {
                err = PerformRun<Ttag>( runTo, m_interface.Continue<CyCallbackAssoc<Ttag>>, assoc );
            }

            return err;
        }

        /// <summary>
        /// Sends Abort and returns Ok whatever Abort itself returns; the outcome arrives only
        /// through the callback.
        /// </summary>
        public virtual CyErr Stop<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            m_interface.Abort<CyCallbackAssoc<Ttag>>( NoReplyResultCallback, assoc );
            return CyErr.Ok;
        }

        /// <summary>
        /// Signature shared by the interface's Run and Continue, so PerformRun can start execution
        /// either way.
        /// </summary>
        private delegate CyErr CyStartRun<T>( NoReturnReply<T> cb, T client );

        /// <summary>
        /// Disconnects GDB and, on hardware, re-acquires the channel, acquires the port, selects
        /// the target and resets it. It then repeats post-reset initialization and StartGdb on the
        /// existing interface. Each step runs only if the previous one succeeded, and the first
        /// error is returned.
        /// </summary>
        public virtual CyErr Restart( )
        {
            // stop gdb
            CyErr err = StopGdb( );

            ZalroVioHardwareMgr mgr = GarneZaPlugin.GetAppPlugin( ).HardwareManager;
            if ( err.IsOk && !m_device.Channel.ChannelMgr.IsSimulation )
            {
                // restart gdb
                m_varMap.Clear( );
                // Tries acquire-then-apply up to 100 times and stops at the first success. After
                // 100 failures, err holds the last failure and the remaining hardware steps are
                // skipped.
                var tries = 100;
                do
                {
                    err = m_device.Channel.AcquireChannel( );

                    // if the acquire fails, the config may be out of sync with the target
                    // so overwrite the config data with the application data
                    if ( err.IsOk )
                    {
                        err = m_device.Channel.ApplyAllProperties( );
                    }

                    if ( err.IsOk ) { break; }
                } while ( --tries > 0 );

                if ( err.IsOk )
                {
                    // but acquire the channel because it was probably ran before
                    err = mgr.PerformPortAcquire( m_device.Channel, this.DeviceHardware.PortAcquireData );
                }

                if ( err.IsOk )
                {
                    // select the target
                    err = mgr.SelectTarget( m_device );
                }

                if ( err.IsOk )
                {
                    // perform reset and readback
                    err = mgr.ResetAcquiredDevice( this.DeviceHardware.PortAcquireData );
                }
            }

            if ( err.IsOk )
            {
                // make sure the correct target is selected
                m_device = mgr.SelectedTarget;

                // and do any post reset initialization
                err = PostProgramInitialize( m_device );
            }

            if ( err.IsOk )
            {
                // restart gdb session
                err = StartGdb( m_device, m_debugFile, m_srcPaths );
            }

            return err;
        }

        /// <summary>
        /// Uses the run callback, so the state becomes Running once GDB accepts the command.
        /// </summary>
        public virtual CyErr Continue<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            return m_interface.Continue<CyCallbackAssoc<Ttag>>( NoReplyResultRunCallback, assoc );
        }

        /// <summary>
        /// Uses the plain callback, so the state is left unchanged here; the stop arrives later
        /// through BreakPointHit.
        /// </summary>
        public virtual CyErr Break<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            return m_interface.Break<CyCallbackAssoc<Ttag>>( NoReplyResultCallback, assoc );
        }

        /// <summary>
        /// Reads size bytes; GDB receives the address plus the space's debugger offset. For
        /// example, offset 0x10000 and address 0x20 send 0x10020, and ReturnedMemoryResultCallback
        /// reports 0x20 back.
        /// </summary>
        public virtual CyErr ReadMemory<Ttag>( CyCommandComplete<CyReturnedMemory, Ttag> cb, Ttag tag, CyAddressSpace space, UInt64 address, UInt64 size )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var buffer = new Byte[size];

            var assoc = new CyCallbackAssoc<CyReturnedMemory, Ttag>( cb, tag );
            var spaceAssoc = new CyPair<CyCallbackAssoc<CyReturnedMemory, Ttag>, CyAddressSpace>( assoc, space );
            address += space.DebuggerAddress;
            return
                m_interface.ReadMemory( address, buffer, ReturnedMemoryResultCallback, spaceAssoc );
        }

        /// <summary>
        /// Rebuilds the reply with the caller's address space and subtracts the offset added in
        /// ReadMemory or WriteMemory, so callers only ever see space-relative addresses.
        /// </summary>
        private void ReturnedMemoryResultCallback<Ttag>( CyErr err, CyPair<CyCallbackAssoc<CyReturnedMemory, Ttag>, CyAddressSpace> client, CyReturnedMemory data )
        {
            // fix the address, remove the address space offset, the caller is not needing to think about it
            // easier to do it here than in each backend or cli
            data = new CyReturnedMemory( client.Second, data.Address - client.Second.DebuggerAddress, data.Data );
            ReturnedDataResultCallback( err, client.First, data );
        }

        public virtual CyErr WriteMemory<Ttag>( CyCommandComplete<CyReturnedMemory, Ttag> cb, Ttag tag, CyAddressSpace space, UInt64 address, Byte[] data )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<CyReturnedMemory, Ttag>( cb, tag );
            var spaceAssoc = new CyPair<CyCallbackAssoc<CyReturnedMemory, Ttag>, CyAddressSpace>( assoc, space );
            address += space.DebuggerAddress;
            return
                m_interface.WriteMemory( address, data, ReturnedMemoryResultCallback, spaceAssoc );
        }

        /// <summary>
        /// The requested line is moved to the next line that has code, and GDB's own file name is
        /// used. Hit counts become GDB ignore counts: a hit count of 3 ignores 2 hits and stops on
        /// the third, while 0 stays 0 and stops every time.
        /// </summary>
        public virtual CyErr SetBreakpoint<Ttag>( CyCommandComplete<CyReturnedBreakPoint, Ttag> cb, Ttag tag, CyFileLineBreakpoint bpt )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            // A line with no code at or after it returns the lookup error synchronously, and the
            // callback is never called.
            var result = ProgramData.GetNextBackendFileLine( bpt.Filename, bpt.Line);
            if ( result.IsOk )
            {
                var assoc = new CyCallbackAssoc<CyReturnedBreakPoint, Ttag>( cb, tag );
                var hitCount = bpt.HitCount == 0 ? 0 : bpt.HitCount - 1;
                err = m_interface.SetBreakpoint( result.Value.BackendFileName, result.Value.LineNumber, /*tempBp*/false, bpt.Temporary, bpt.Condition, hitCount, bpt.Enabled, ReturnedDataResultCallback, assoc );
            }
            else
            {
                return result.Error;
            }

            return err;
        }

        /// <summary>
        /// The function name is passed to GDB unchanged; the hit count becomes HitCount - 1 as for
        /// file/line breakpoints.
        /// </summary>
        public virtual CyErr SetBreakpoint<Ttag>( CyCommandComplete<CyReturnedBreakPoint, Ttag> cb, Ttag tag, CyFunctionBreakpoint bpt )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var assoc = new CyCallbackAssoc<CyReturnedBreakPoint, Ttag>( cb, tag );
            var hitCount = bpt.HitCount == 0 ? 0 : bpt.HitCount - 1;
            return
                m_interface.SetBreakpoint( bpt.Function, /*tempBp*/false, bpt.Temporary, bpt.Condition, hitCount, bpt.Enabled, ReturnedDataResultCallback, assoc );
        }

        /// <summary>
        /// Address breakpoints take front-end addresses; the code space's debugger offset is added
        /// before GDB sees them.
        /// </summary>
        public virtual CyErr SetBreakpoint<Ttag>( CyCommandComplete<CyReturnedBreakPoint, Ttag> cb, Ttag tag, CyAddressBreakpoint bpt )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<CyReturnedBreakPoint, Ttag>( cb, tag );
            var address = bpt.Address + DeviceHardware.CodeSpace.First.DebuggerAddress;
            var hitCount = bpt.HitCount == 0 ? 0 : bpt.HitCount - 1;
            return
                m_interface.SetBreakpoint( address, /*tempBp*/false, bpt.Temporary, bpt.Condition, hitCount, bpt.Enabled, ReturnedDataResultCallback, assoc );
        }

        /// <summary>
        /// Watches a variable expression through GDB directly, with the same hit-count conversion
        /// as the other breakpoint kinds.
        /// </summary>
        public virtual CyErr SetBreakpoint<Ttag>( CyCommandComplete<CyReturnedBreakPoint, Ttag> cb, Ttag tag, CyWatchpoint bpt )
        {
            CyErr err = CheckState( );
            if ( err.IsOk )
            {
                var assoc = new CyCallbackAssoc<CyReturnedBreakPoint, Ttag>( cb, tag );
                var hitCount = bpt.HitCount == 0 ? 0 : bpt.HitCount - 1;
                err = m_interface.SetWatchBreakpoint( bpt.Variable, bpt.AccessType, bpt.Condition, hitCount, bpt.Enabled, ReturnedDataResultCallback, assoc );
            }

            return err;
        }

        /// <summary>
        /// First converts the hardware address to an address object. A monitor command then sends
        /// the backend address, hardware address and ignore bits to the stub. Only in that
        /// command's reply is the GDB watchpoint set on "*&lt;backend address&gt;", and an error at
        /// either stage reaches the caller's callback.
        /// </summary>
        public virtual CyErr SetBreakpoint<Ttag>( CyCommandComplete<CyReturnedBreakPoint, Ttag> cb, Ttag tag, CyMemoryWatchpoint bpt )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            ZalroVioAddress addr;
            err = m_hardware.CreateAddressFromHardware( (UInt32)bpt.HardwareAddress, out addr );
            if ( err.IsOk && (addr != null) )
            {
                // The lock is held while the stub command is queued, so its reply delegate cannot
                // run before the monitor command is issued.
                lock ( m_lock )
                {
                    var cbParent = new Stub.PipeInterface.ReturnedDataReply<Object, Object>(
                        delegate( CyErr err1, Object client, Object data )
                        {
                            var assoc = new CyCallbackAssoc<CyReturnedBreakPoint, Ttag>( cb, tag );
                            if ( err1.IsOk )
                            {
                                var hitCount = bpt.HitCount == 0 ? 0 : bpt.HitCount - 1;
                                err1 = m_interface.SetWatchBreakpoint( "*" + addr.BackendAddress, bpt.AccessType, bpt.Condition, hitCount, bpt.Enabled, ReturnedDataResultCallback, assoc );
                            }

                            if ( err1.IsNotOk )
                            {
                                // pass error through
                                ReturnedDataResultCallback( err1, assoc, null );
                            }
                        }
                    );
                    err = m_interface.MonitorCommand( new CyPipeBreakpointDetailsCmd<Object>( addr.BackendAddress, addr.HardwareAddress, bpt.IgnoreBits, cbParent, null ) );
                }
            }
            else
            {
                // Reached when the conversion fails or yields no address.
                err = new CyErr( "Unable to set memory watchpoint at '{0}'", bpt.Location );
            }

            return err;
        }

        /// <summary>
        /// bkpttag must be the boxed Int32 GDB breakpoint number taken from an earlier breakpoint
        /// reply; any other type makes the cast throw.
        /// </summary>
        public virtual CyErr SetBreakpointCondition<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag, Object bkpttag, String condition )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var bktpnumber = (Int32)bkpttag;
            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            return
                m_interface.SetBreakpointCondition( bktpnumber, condition, NoReplyResultCallback, assoc );
        }

        /// <summary>
        /// hitcount is absolute, but GDB's after-count counts from now, so hits already recorded
        /// are subtracted. For example, with 2 recorded hits and hitcount 5, GDB ignores 5 - 2 - 1
        /// = 2 more and stops on the fifth hit. If hitcount is already reached, no command is sent
        /// and the callback runs at once with success.
        /// </summary>
        public virtual CyErr SetBreakpointHitCount<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag, Object bkpttag, UInt32 hitcount )
        {
            var bktpnumber = (Int32)bkpttag;
            var err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            if ( m_breakpointHitCounts.ContainsKey( bktpnumber ) )
            {
                if ( hitcount > m_breakpointHitCounts[ bktpnumber ] )
                {
                    var temphitcount = hitcount - m_breakpointHitCounts[ bktpnumber ] - 1;
                    err = m_interface.SetBreakpointAfterCount<CyCallbackAssoc<Ttag>>( bktpnumber, temphitcount, NoReplyResultCallback, assoc );
                }
                else
                {
                    cb.Invoke( new CyCompletedCommandStatus<Ttag>( tag ) );
                }
            }
            else
            {
                // With no recorded hits, ignoring hitcount - 1 hits stops on hit number hitcount.
                // A hitcount of 0 stays 0, meaning stop every time.
                err = m_interface.SetBreakpointAfterCount<CyCallbackAssoc<Ttag>>( bktpnumber, hitcount == 0 ? 0 : hitcount - 1, NoReplyResultCallback, assoc );
            }

            return err;
        }

        public virtual CyErr SetBreakpointEnable<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag, Object bkpttag, Boolean enabled )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var bktpnumber = (Int32)bkpttag;
            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            return
                m_interface.EnableBreakpoint( bktpnumber, enabled, NoReplyResultCallback, assoc );
        }

        /// <summary>
        /// While a cached list exists, the callback runs synchronously before this method returns.
        /// Otherwise the list is queried from GDB, and that reply does not populate the cache.
        /// </summary>
        public virtual CyErr GetBreakpointList<Ttag>( CyCommandComplete<CyReturnedBreakpointInfo, Ttag> cb, Ttag tag )
        {
            var err = CheckState( );
            if ( err.IsNotOk )
                return err;
            if ( m_breakpointInfo == null )
            {
                var assoc = new CyCallbackAssoc<CyReturnedBreakpointInfo, Ttag>( cb, tag );
                err = m_interface.GetBreakpointList( ReturnedDataResultCallback, assoc );
            }
            else
            {
                cb.Invoke( new CyCompletedCommandStatus<CyReturnedBreakpointInfo, Ttag>( tag, m_breakpointInfo ) );
            }
            return err;
        }

        /// <summary>
        /// bkpttag must be the boxed Int32 breakpoint number, as in the other breakpoint-edit
        /// calls.
        /// </summary>
        public virtual CyErr RemoveBreakpoint<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag, Object bkpttag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var bktpnumber = (Int32)bkpttag;
            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            return
                m_interface.DeleteBreakpoint( bktpnumber, NoReplyResultCallback, assoc );
        }

        public virtual CyErr EvaluateExpression<Ttag>( CyCommandComplete<CyReturnedData, Ttag> cb, Ttag tag, String expr )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<CyReturnedData, Ttag>( cb, tag );
            // Keeps only the text from the last ".*" onward, minus its dot. For example,
            // "obj.*ptr" becomes "*ptr", and expressions without ".*" pass through unchanged.
            expr = expr.Contains( ".*" ) ? expr.Substring( expr.LastIndexOf( ".*" ) + 1 ) : expr;
            // Unlike the other commands, this one also guards against a null interface.
            err = m_interface != null ? m_interface.EvaluateExpression<CyCallbackAssoc<CyReturnedData, Ttag>>( expr, ReturnedDataResultCallback, assoc ) :
                new CyErr( "Debugger is not in session" );
            return err;
        }

        /// <summary>
        /// Globals below follow the same pattern; GDB's variable list goes straight to the caller.
        /// </summary>
        public virtual CyErr GetLocals<Ttag>( CyCommandComplete<CyReturnedVariableList, Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var assoc = new CyCallbackAssoc<CyReturnedVariableList, Ttag>( cb, tag );
            return
                m_interface.GetLocals( ReturnedDataResultCallback, assoc );
        }

        public virtual CyErr GetGlobals<Ttag>( CyCommandComplete<CyReturnedVariableList, Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var assoc = new CyCallbackAssoc<CyReturnedVariableList, Ttag>( cb, tag );
            return
                m_interface.GetGlobals( ReturnedDataResultCallback, assoc );
        }

        /// <summary>
        /// The callback strips the code-space offset and, if no stop location is yet known, records
        /// this frame as the stop location.
        /// </summary>
        public virtual CyErr GetStackFrame<Ttag>( CyCommandComplete<CyReturnedBreakPoint, Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var assoc = new CyCallbackAssoc<CyReturnedBreakPoint, Ttag>( cb, tag );
            return
                m_interface.GetStackFrame( GetStackFrameResultCallback, assoc );
        }

        /// <summary>
        /// The callback also records the caller frame's address for CheckStepBreakpointNeeded.
        /// </summary>
        public virtual CyErr GetCallStack<Ttag>( CyCommandComplete<CyReturnedCallStack, Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var assoc = new CyCallbackAssoc<CyReturnedCallStack, Ttag>( cb, tag );
            return
                m_interface.GetCallStack( GetCallStackResultCallback, assoc );
        }

        /// <summary>
        /// Selects the given thread and frame level in GDB; later locals and frame queries then
        /// refer to that frame.
        /// </summary>
        public virtual CyErr SetCallStackLevel<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag, Int32 thread, Int32 level )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            return
                m_interface.SetStackFrame( thread, level, NoReplyResultCallback, assoc );
        }

        public virtual CyErr GetRegisters<Ttag>( CyCommandComplete<CyReturnedRegisters, Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var assoc = new CyCallbackAssoc<CyReturnedRegisters, Ttag>( cb, tag );
            return
                m_interface.GetRegisters( ReturnedRegistersCallback, assoc );
        }

        /// <summary>
        /// The execution location reply is forwarded unchanged; no address offset is removed here.
        /// </summary>
        public virtual CyErr GetExecLocation<Ttag>( CyCommandComplete<CyReturnedExecLocation, Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var assoc = new CyCallbackAssoc<CyReturnedExecLocation, Ttag>( cb, tag );
            return
                m_interface.GetExecLocation( ReturnedDataResultCallback, assoc );
        }

        /// <summary>
        /// Resolves file/line to the next line with code, writes that address into $pc through an
        /// expression, and then reports a stop at the new location as if a breakpoint had been hit.
        /// A line with no code returns the lookup error synchronously.
        /// </summary>
        public virtual CyErr Jump<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag, String file, Int32 line )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            // get the backend address for the line
            var result = ProgramData.GetNextBackendFileLine( file, line );
            if ( result.IsNotOk )
                return result.Error;

            // An address of 0 is treated as an invalid location, and no expression is sent.
            var address = result.Value.Address;
            // The debugger offset is added here because BreakPointHit's FormatBreakpoint subtracts
            // it again. Address A with offset O becomes A + O here and A in the reported stop.
            var bp = new CyReturnedBreakPoint( file, line, address + m_hardware.CodeSpace.First.DebuggerAddress, String.Empty, null );
            var data = new CyPair<CyReturnedBreakPoint, CyCallbackAssoc<Ttag>>( bp, new CyCallbackAssoc<Ttag>( cb, tag ) );

            // clear the callstack level, this resets it to where we ran
            m_interface.SetStackFrame( 1, 0, null, 0 );

            // jump to it
            err = address != 0 ? m_interface.EvaluateExpression<CyPair<CyReturnedBreakPoint, CyCallbackAssoc<Ttag>>>( "$pc=" + address, JumpCommandComplete, data ) :
                new CyErr( String.Format( "Invalid file/line to jump to.  Can not evaluate {0}:{1}", file, line ) );
            return err;

        }

        /// <summary>
        /// The caller's callback gets the expression result first. The synthetic stop is then fed
        /// to BreakPointHit even when the write failed, and that path ends in FinishBreakPointHit,
        /// which sets Stopped and calls the stop callback.
        /// </summary>
        private void JumpCommandComplete<Ttag>( CyErr err, CyPair<CyReturnedBreakPoint, CyCallbackAssoc<Ttag>> client, CyReturnedData data )
        {
            if ( err.IsOk )
            {
                m_state = BackendState.Running;
            }

            client.Second.Callback.Invoke( new CyCompletedCommandStatus<Ttag>( client.Second.ClientData, err ) );
            BreakPointHit( client.First );
        }

        /// <summary>
        /// Sets a temporary breakpoint at addr, a front-end address that SetBreakpoint offsets, and
        /// continues only after GDB confirms it. The caller's callback hears about the Continue,
        /// not about reaching addr.
        /// </summary>
        public virtual CyErr ExecUntil<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag, UInt64 addr )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            // m_tmpBpt is set before the request, so TmpBreakpointSetCallback can store GDB's
            // breakpoint data on it.
            var bp = new CyAddressBreakpoint( addr, /*temporary*/ true, 0, String.Empty );
            m_tmpBpt = bp;

            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            var continueData = new CyPair<ExecDelegate<Ttag>, CyCallbackAssoc<Ttag>>( m_interface.Continue, assoc );
            err = SetBreakpoint<CyPair<ExecDelegate<Ttag>, CyCallbackAssoc<Ttag>>>( TmpBreakpointSetCallback, continueData, bp );

            return err;
        }

        /// <summary>
        /// Same flow as the address form, but the line is resolved to the next line with code by
        /// the file/line SetBreakpoint.
        /// </summary>
        public virtual CyErr ExecUntil<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag, String file, Int32 line )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var bp = new CyFileLineBreakpoint( file, line, /*temporary*/ true, 0, String.Empty );
            m_tmpBpt = bp;

            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            var continueData = new CyPair<ExecDelegate<Ttag>, CyCallbackAssoc<Ttag>>( m_interface.Continue, assoc );
            err = SetBreakpoint<CyPair<ExecDelegate<Ttag>, CyCallbackAssoc<Ttag>>>( TmpBreakpointSetCallback, continueData, bp );

            return err;
        }

        /// <summary>
        /// Step into and step over share StepInfiniteLoop; they differ only in whether GDB's step
        /// or next command is used.
        /// </summary>
        public virtual CyErr StepInto<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            err = StepInfiniteLoop( m_interface.Step, cb, tag );
            return err;
        }

        public virtual CyErr StepOver<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            err = StepInfiniteLoop( m_interface.Next, cb, tag );
            return err;
        }

        /// <summary>
        /// Asks CheckStepBreakpointNeeded whether a temporary breakpoint must also be set. If one
        /// is returned, it is set first and the step command runs in TmpBreakpointSetCallback. In
        /// every other case the step command is sent at once, and its result replaces any error
        /// from the check.
        /// </summary>
        private CyErr StepInfiniteLoop<Ttag>( ExecDelegate<Ttag> cmd, CyCommandComplete<Ttag> cb, Ttag tag )
        {
            CyAddressBreakpoint tmpBpt;
            var err = CheckStepBreakpointNeeded( ProgramData, m_parentAddr, m_stopLoc, out tmpBpt );
            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            if ( err.IsOk && (tmpBpt != null) )
            {
                // this is needed for stepping through an infinite loop
                var stepData = new CyPair<ExecDelegate<Ttag>, CyCallbackAssoc<Ttag>>( cmd, assoc );
                m_tmpBpt = tmpBpt;
                err = SetBreakpoint<CyPair<ExecDelegate<Ttag>, CyCallbackAssoc<Ttag>>>( TmpBreakpointSetCallback, stepData, tmpBpt );
            }
            else
            {
                err = cmd( NoReplyResultRunCallback, assoc );
            }

            return err;
        }
        /// <summary>
        /// Matches the interface's Continue, Step and Next, so a stored command can be run once a
        /// temporary breakpoint is confirmed.
        /// </summary>
        private delegate CyErr ExecDelegate<Ttag>( NoReturnReply<CyCallbackAssoc<Ttag>> cb, CyCallbackAssoc<Ttag> tag );


        /// <summary>
        /// If stepping through a infinite loop, gdb won't stop.  Need to set a temporary breakpoint in some cases.
        /// Return an error to abort the step/next.
        /// </summary>
        protected virtual CyErr CheckStepBreakpointNeeded( CyProgramCode programData, UInt64 parentAddr, CyReturnedBreakPoint stopLoc, out CyAddressBreakpoint bpt )
        {
            // The base class never asks for a breakpoint, so steps go straight to GDB unless a
            // subclass overrides this.
            bpt = null;
            return CyErr.Ok;
        }


        /// <summary>
        /// Step out and the two instruction-step commands below go straight to GDB with the run
        /// callback, so none of them sets a temporary breakpoint.
        /// </summary>
        public virtual CyErr StepOut<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            return m_interface.StepOut<CyCallbackAssoc<Ttag>>( NoReplyResultRunCallback, assoc );
        }

        public virtual CyErr StepIntoInstr<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            return m_interface.StepInstruction<CyCallbackAssoc<Ttag>>( NoReplyResultRunCallback, assoc );
        }

        public virtual CyErr StepOverInstr<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
            return m_interface.NextInstruction<CyCallbackAssoc<Ttag>>( NoReplyResultRunCallback, assoc );
        }


        /// <summary>
        /// Turns the raw bytes into a number, renders it in decimal and sends "$name=value". On
        /// success a var-update follows, so the callback receives the list of changed front-end
        /// variables rather than the assignment result.
        /// </summary>
        public virtual CyErr SetRegisterValue<Ttag>( CyCommandComplete<CyReturnedVariableList, Ttag> cb, Ttag tag, String name, Byte[] data )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<CyReturnedVariableList, Ttag>( cb, tag );

            var dataValue = ZalroVioUtil.CreateNumber( data );
            String dataString = dataValue.ToString( );

            var cmd = REGISTER_IDENT + name + "=" + dataString;

            return m_interface.EvaluateExpression<CyCallbackAssoc<CyReturnedVariableList, Ttag>>( cmd, RegisterAssignmentCallback, assoc );
        }

        /// <summary>
        /// A failed assignment is reported directly with no variable list; a successful one is
        /// reported only after VarUpdate finishes.
        /// </summary>
        private void RegisterAssignmentCallback<Ttag>( CyErr err, CyCallbackAssoc<CyReturnedVariableList, Ttag> client, CyReturnedData data )
        {
            if ( err.IsOk )
            {
                m_interface.VarUpdate<CyCallbackAssoc<CyReturnedVariableList, Ttag>>( VarUpdateCallback, client );
            }
            else
            {
                client.Callback.Invoke( new CyCompletedCommandStatus<CyReturnedVariableList, Ttag>( client.ClientData, err ) );
            }
        }

        public virtual CyErr VarGetData<Ttag>( CyCommandComplete<CyReturnedVariable, Ttag> cb, Ttag tag, String name )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<CyReturnedVariable, Ttag>( cb, tag );
            // Names containing a space are wrapped in double quotes before the cache lookup and
            // before VarCreate.
            if ( name.Contains( " " ) )
            {
                name = "\"" + name + "\"";
            }

            if ( m_varMap.ContainsKey( name ) )
            {
                var type = m_varMap[ name ];
                // Strips any ".*" prefix as EvaluateExpression does, then drops "public" path
                // segments that GDB cannot resolve.
                var varname = name.Contains( ".*" ) ? name.Substring( name.LastIndexOf( ".*" ) + 1 ) : name;
                varname = GetCorrectVarName( varname, m_varMap );
                var boundData = new CyPair<CyCallbackAssoc<CyReturnedVariable, Ttag>, CyReturnedVariableType>( assoc, type );
                err = m_interface.VarGetData<CyPair<CyCallbackAssoc<CyReturnedVariable, Ttag>, CyReturnedVariableType>>( varname, type.Name, !type.HasAddress, VarDataCallback, boundData );
            }
            else
            {
                // Names not yet cached get a GDB variable object first; VarCreateCallback caches
                // it and then fetches its value.
                err = m_interface.VarCreate( name, VarCreateCallback, assoc );
            }


            return err;
        }

        /// <summary>
        /// Rebuilds a dotted path, keeping only those prefixes that exist in varMap and dropping a
        /// "public" segment whose entry has type "unknown". Names without "public" are returned
        /// unchanged, and prefixes missing from the map are dropped too.
        /// </summary>
        public static String GetCorrectVarName( String varName, CyDictionary< String, CyReturnedVariableType> varMap )
        {
            // the public always has to be removed from the requested expression, otherwise gdb will start looking in an empty array and return back nothing
            StringBuilder sb = new StringBuilder( );
            // we are looking for variable with public in it.  These come from C++. e.g. WiFi_TransportInstance.
            if ( varName.Contains( "public" ) )
            {
                // split variable name by .
                String[] splitVariable = varName.Split( new Char[ ] { '.' } );

                // check each variable, if there is a public then that gets removed if there is not something in varMap
                CyReturnedVariableType var;
                // Accumulates the full prefix so each segment is looked up by its whole path. For
                // "obj.public.x", the prefixes looked up are "obj", "obj.public" and
                // "obj.public.x".
                StringBuilder lastChild = new StringBuilder( );
                for ( Int32 i = 0; i < splitVariable.Length; i++ )
                {
                    // make sure we add dots back in
                    if ( lastChild.Length != 0 )
                    {
                        lastChild.Append( "." );
                    }

                    lastChild.Append( splitVariable[ i ] );
                    if ( varMap.TryGetValue( lastChild.ToString( ), out var ) )
                    {
                        // found a match, need to check if public was the match, if so and its not at the end, resume
                        if ( !(splitVariable[ i ] == "public" && var.Type == "unknown") )
                        {
                            // With "obj" and "obj.public.x" mapped and "obj.public" mapped as
                            // unknown, this gives "obj." and then "x", so the result is "obj.x".
                            sb.Append( splitVariable[ i ] );
                            sb.Append( (i == splitVariable.Length - 1 ? "" : ".") );
                        }
                    }
                }

                varName = sb.ToString( );
                // Drops a trailing dot left when the last kept segment was not the final one. For
                // example, "obj.public" with an unknown "public" yields "obj." and becomes "obj".
                if ( varName.Length > 0 && varName[ varName.Length - 1 ] == '.' )
                {
                    varName = varName.Remove( varName.Length - 1 );
                }
            }

            return varName;
        }

        /// <summary>
        /// Only names already in the variable map can be assigned. The value goes to the GDB
        /// variable object, and the reply is translated to front-end names by VarUpdateCallback.
        /// </summary>
        public virtual CyErr VarSetValue<Ttag>( CyCommandComplete<CyReturnedVariableList, Ttag> cb, Ttag tag, String name, String value )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            var assoc = new CyCallbackAssoc<CyReturnedVariableList, Ttag>( cb, tag );
            if ( m_varMap.ContainsKey( name ) )
            {
                return m_interface.VarSetValue( m_varMap[ name ].Name, value, VarUpdateCallback, assoc );
            }

            return new CyErr( "Variable not found to assign to" );
        }

        public virtual CyErr VarUpdate<Ttag>( CyCommandComplete<CyReturnedVariableList, Ttag> cb, Ttag tag )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;
            var assoc = new CyCallbackAssoc<CyReturnedVariableList, Ttag>( cb, tag );
            return m_interface.VarUpdate<CyCallbackAssoc<CyReturnedVariableList, Ttag>>( VarUpdateCallback, assoc );
        }

        /// <summary>
        /// Removes the name and every cached descendant (prefix "name.", "name[" or "name "). An
        /// unknown name returns Ok without calling the callback.
        /// </summary>
        public virtual CyErr VarDelete<Ttag>( CyCommandComplete<Ttag> cb, Ttag tag, String name )
        {
            CyErr err = CheckState( );
            if ( err.IsNotOk )
                return err;

            if ( m_varMap.ContainsKey( name ) )
            {
                var assoc = new CyCallbackAssoc<Ttag>( cb, tag );
                var gdbvar = m_varMap[ name ].Name;

                m_varMap.Remove( name );
                var toremove = new List< String>( );
                // Child keys are collected first and removed afterwards, because the dictionary
                // cannot be changed while it is being enumerated.
                foreach ( var n in m_varMap.Keys )
                {
                    // check for array or struct that is underneath the variable
                    if ( n.StartsWith( name + "." ) || n.StartsWith( name + "[" ) || n.StartsWith( name + " " ) )
                        toremove.Add( n );
                }
                foreach ( var n in toremove )
                    m_varMap.Remove( n );
                // Only GDB variable names without a dot are deleted in GDB; dotted child objects
                // are not sent a separate delete.
                if ( !gdbvar.Contains( "." ) )
                {
                    // variables that contain a dot have a parent
                    err = m_interface.VarDelete<CyCallbackAssoc<Ttag>>( gdbvar, NoReplyResultCallback, assoc );
                }
            }

            return err;
        }

        /// <summary>
        /// Skips CheckState and passes any GDB command through unchanged, so it dereferences the
        /// interface directly.
        /// </summary>
        public virtual CyErr GenericCommand<Ttag>( CyCommandComplete<CyReturnedData, Ttag> cb, Ttag tag, String cmd )
        {
            var assoc = new CyCallbackAssoc<CyReturnedData, Ttag>( cb, tag );
            return m_interface.GenericCommand( ReturnedDataResultCallback, assoc, cmd );
        }

        #endregion

        /// <summary>
        /// Returns "main" unless the ELF also defines __main and main.c resolves to a backend file.
        /// In that case it returns "&lt;backend file&gt;:main", so the breakpoint lands in the
        /// application's main.
        /// </summary>
        protected String MainFunctionName
        {
            get
            {
                String mainName = MAIN_SYMBOL;
                foreach ( var symbol in ProgramData.Symbols )
                {
                    if ( symbol.Name == ALT_MAIN_SYMBOL )
                    {
                        // bypass the start up code and go straight to the application
                        // main.c is needed so that the path is correct and gdb can find the file
                        // main is used instead of ./main.c line 1 because this file has an external assembly call that gdb doesn't like
                        var fn = ProgramData.GetNextBackendFileLine( MAIN_FILENAME, 0 );
                        // If main.c does not resolve, the search continues and the bare "main" is
                        // kept.
                        if ( fn.IsOk )
                        {
                            mainName = String.Format( "{0}:{1}", fn.Value.BackendFileName, MAIN_SYMBOL );
                            break;
                        }
                    }
                }
                return mainName;
            }
        }



        /// <summary>
        /// Fetched from the application each time it is read.
        /// </summary>
        protected GarneZaSettings GeneralSettings => CyApp.AquireSettings<GarneZaSettings>( );
        /// <summary>
        /// Fails on a null target; otherwise the target's own post-reset initialization decides the
        /// result.
        /// </summary>
        protected virtual CyErr PostProgramInitialize( ICySupportedTarget target )
        {
            if ( target == null )
                return new CyErr( "target is null" );

            return target.PostResetInitialize( );
        }

        /// <summary>
        /// Runs objdump through CyObjDumpParser and reports a non-zero exit code as a message. The
        /// parser's disassembly and endianness are still returned after such a failure.
        /// </summary>
        protected virtual CyDisassembly LoadObjDump( String targetPath, CyDictionary<String, CyPair<UInt64, Int32>[]> source, out CyDataEncoding endian )
        {
            // run the command
            var parser = new CyObjDumpParser( );
            var debugger = GetExePath( NorbeViaExe.OBJ_DUMP );
            var res = parser.RunObjDump( debugger, targetPath );
            if ( res != 0 )
            {
                var messageMgr = GarneZaPlugin.GetAppPlugin( ).DebugMessageMgr;
                dbg.UnableToRunProgram( messageMgr, Path.GetFileName( debugger ), (Int32)res );
            }

            endian = parser.Endian;
            return parser.DisassemblyInfo;
        }

        /// <summary>
        /// Runs readelf for sections and symbols. Sections with the same name are merged: the first
        /// address is kept and the sizes are summed, so .text at 0x0 size 0x100 plus another .text
        /// of 0x40 gives (0x0, 0x140). A failure is posted as a message, the outputs are still
        /// filled, and the return value is readelf's success.
        /// </summary>
        protected virtual Boolean LoadReadElf( String targetPath, out ZalroVioSymbolData[] symbols, out CyDictionary<String, CyPair<UInt64, Int32>[]> source, out CyDictionary<String, CyPair<UInt64, UInt64>> sections )
        {
            var parser = new CyReadElfParser( );
            var debugger = GetExePath( NorbeViaExe.READ_ELF );
            var res = parser.RunReadElf( debugger, targetPath, CyReadElfDatas.SECTIONS | CyReadElfDatas.SYMBOLS );

            if ( res.IsNotOk )
            {
                var messageMgr = GarneZaPlugin.GetAppPlugin( ).DebugMessageMgr;
                dbg.UnableToRunProgram( messageMgr, Path.GetFileName( debugger ), res.ErrorId );
            }

            symbols = parser.Symbols;
            sections = new CyDictionary<String, CyPair<UInt64, UInt64>>( );

            foreach ( var section in parser.Sections )
            {
                if ( sections.ContainsKey( section.Name ) )
                {
                    sections[ section.Name ].Second += section.Size;
                }
                else
                {
                    sections.Add( section.Name, new CyPair<UInt64, UInt64>( section.Addr, section.Size ) );
                }
            }

            source = parser.FileLineInfo;

            return res.IsOk;
        }

        /// <summary>
        /// Reads the whole code space from the target in 256-byte blocks, wraps it as a single
        /// .text section in a generated ELF, and writes it to the first free dataN.elf in the temp
        /// folder. A read failure stops the loop and returns an empty path.
        /// </summary>
        protected virtual CyErr CreateTempElfFile( ICySupportedTarget target, out String debugFile )
        {
            // read the program and save it to a temp file
            CyErr err = CyErr.Ok;
            var flashLargest = m_hardware.CodeSpace;
            UInt32 flashLargestMin = (UInt32)flashLargest.First.HardwareAddress;
            // Max is exclusive: with min 0 and size 512, max is 512 and the reads are 256 then
            // 256 bytes.
            UInt32 flashLargestMax = (UInt32)(flashLargestMin + flashLargest.Second.Size);
            const UInt32 blockSize = 256;

            Byte[] data;
            // The buffer has the code space's size, and offsets into it are relative to the
            // hardware start address.
            var buffer = new Byte[m_hardware.CodeSpace.Second.Size];
            for ( UInt32 i = flashLargestMin; (err.IsOk) && (i < flashLargestMax); i += blockSize )
            {
                // The last block is clipped. For example, 600 bytes read as 256, 256 and 88.
                UInt32 readLength = Math.Min( blockSize, flashLargestMax - i );
                err = target.ReadMem( i, readLength, out data, 0 );
                if ( err.IsOk )
                {
                    // save the data for later
                    Array.Copy( data, 0, buffer, i - flashLargestMin, readLength );
                }
            }

            if ( err.IsOk )
            {
                // The ELF is placed at the debugger address, which is what GDB sees, not at the
                // hardware address used for reading.
                UInt32 programNodeBaseAddress = (UInt32)flashLargest.First.DebuggerAddress;
                var elfGen = new NorleNo.Common.Debugger.GDB.Tools.CyElfFileGenerator( );
                elfGen.SetHeader( m_hardware.DefaultEndian, ElfMachineCode, 0, programNodeBaseAddress );
                elfGen.SetProgramData( buffer, programNodeBaseAddress );
                elfGen.SetSectionData( buffer, ".text", 1, 6, programNodeBaseAddress, 0, 0, 1 );

                // Tries data0.elf, data1.elf and so on until a name is free, so an earlier file is
                // never overwritten.
                Int32 fileNumber = 0;
                do
                {
                    // because of the long files and custom drives, cant guarantee that the debugfile wont be greater than max_path
                    var fileName = String.Format( "data{0}.elf", fileNumber++ );
                    debugFile = Path.Combine( Path.GetTempPath( ), fileName );
                } while ( File.Exists( debugFile ) );

                elfGen.WriteElfFile( debugFile );
            }
            else
            {
                debugFile = String.Empty;
            }

            return err;
        }

        /// <summary>
        /// Strips the code-space offset from the reported address. If a confirmed temporary
        /// breakpoint exists at a different address, removal is requested and the stop is finished
        /// later by RemoveBreakpointCallback. Otherwise, unless the state is still
        /// InterfaceInitialized, the breakpoint list is refreshed and the stop is reported.
        /// </summary>
        protected virtual void BreakPointHit( CyReturnedBreakPoint bp )
        {
            var formattedBp = FormatBreakpoint( bp );

            // Compares with the address recorded when the temporary breakpoint was confirmed, so a
            // stop exactly at that breakpoint skips the removal step.
            if ( m_tmpBpt != null && m_tmpBpt.BackendData != null && m_tmpBpt.BackendData.Address != bp.Address )
            {
                var tag = m_tmpBpt.BackendData.BackendTag;
                m_tmpBpt = null;
                var err = RemoveBreakpoint<CyReturnedBreakPoint>( RemoveBreakpointCallback, formattedBp, tag );
                if ( err.IsOk )
                {
                    // breakpoint is not at the correct location, so try removing it
                    return;
                }
            }

            // If the removal request could not be sent, execution falls through here and the stop
            // is reported normally.
            m_tmpBpt = null;
            // Stops that arrive before the target is set, while the state is InterfaceInitialized,
            // are not reported to the front end.
            if ( m_state != BackendState.InterfaceInitialized )
            {
                RemoveBreakpointCallback( new CyCompletedCommandStatus<CyReturnedBreakPoint>( formattedBp, CyErr.Ok ) );
            }
        }

        /// <summary>
        /// Called when the program exits. The state drops to TargetLoaded, and the stop callback
        /// receives the DATA_ERROR marker instead of a real location.
        /// </summary>
        protected virtual void DebugSessionComplete( )
        {
            m_state = BackendState.TargetLoaded;
            if ( m_stopCb != null )
            {
                m_stopCb.Invoke( CyReturnedBreakPoint.DATA_ERROR );
            }
        }

        /// <summary>
        /// m_errCb is invoked without a null check, so Attach must have supplied it.
        /// </summary>
        protected virtual void DebugSessionError( String message, String logDetails )
        {
            m_errCb( message, logDetails );
        }

        /// <summary>
        /// A signal is reported to the front end exactly like a breakpoint stop.
        /// </summary>
        protected virtual void SignalHit( String signal, CyReturnedBreakPoint bp )
        {
            BreakPointHit( bp );
        }

        /// <summary>
        /// Plain char is treated as unsigned unless a subclass returns true here.
        /// </summary>
        protected virtual Boolean IsDefaultCharSigned { get { return false; } }

        /// <summary>
        /// Internal hook for unit tests to call the private classifier.
        /// </summary>
        internal CyVariableType.BaseType unittest_GetVariableBaseType(String typeName)
        {
            return GetVariableBaseType(typeName);
        }

        /// <summary>
        /// Classifies a GDB type name in a fixed order: unknown, pointer text, register, array
        /// suffix, aggregate regex, C parse, leading aggregate keyword, abstract declarator, and
        /// finally the specifier list. For example, "int *" gives Pointer, "char [8]" gives Array,
        /// "enum e" gives Signed, "unsigned int" gives Unsigned, and "float" gives Double.
        /// </summary>
        private CyVariableType.BaseType GetVariableBaseType( String typeName )
        {
            // GDB's "unknown" type cannot be classified, so it maps straight to Error.
            if ( typeName == "unknown" )
                return CyVariableType.BaseType.Error;

            // A trailing '*' or the " * @" form is taken as a pointer before any parsing.
            if ( typeName.EndsWith( "*" ) || typeName.Contains(" * @") )
            {
                return CyVariableType.BaseType.Pointer;
            }

            // VarDataCallback passes "register" for any expression starting with '$', so registers
            // are shown as signed values.
            if ( typeName == "register" )
                return CyVariableType.BaseType.Signed;

            // match arrays with something inside the brackets
            if ( Regex.IsMatch( typeName, @"\[\d*\]$" ) )
            {
                // Only a trailing bracket with optional digits is checked, so "int [4]" and "int
                // []" both qualify.
                return CyVariableType.BaseType.Array;
            }

            // it matches a struct/union/class/enum that doesn't have a name, gdb can't tell us
            var match = Regex.Match( typeName, @"^(?:const\s+|volatile\s+)*(struct|class|union|enum)(?:\s+[a-zA-Z_][a-zA-Z0-9_]*)?(?:\s*\{[^\}]*\}\s*)?$" );
            // Matches optional const/volatile qualifiers, an aggregate keyword, an optional tag
            // and an optional brace body. For example, "const struct point" and "struct {...}"
            // both match.
            if ( match.Success )
            {
                // Enums are shown as signed numbers; struct, class and union become Structure.
                switch ( match.Groups[ 1 ].Value )
                {
                case "enum":
                    return CyVariableType.BaseType.Signed;
                default:
                    return CyVariableType.BaseType.Structure;
                }
            }

            // run it through the parser to get the specifier
            var parser = new CyCParser( );
            // Any parse error gives Error; VarDataCallback then asks GDB's ptype for the real
            // type.
            var res = parser.ParseTypeName( typeName );
            if ( res.ErrorCount != 0 )
                return CyVariableType.BaseType.Error;

            // find the beginning char, const, signed and unsigned
            var basNode = (CyCTypeName)res.ParseTree;
            // The local list holds the text of each specifier; the qualifiers const, volatile and
            // restrict are removed next so that they cannot hit the default case below.
            var m_specifiers = basNode.m_specQualList.Select( s => s.Code( ) ).ToList( );
            m_specifiers.RemoveAll( s => s == "const" || s == "volatile" || s == "restrict" );
            // Catches aggregate and enum names that the regex did not accept.
            if ( m_specifiers.Count != 0 )
            {
                if ( m_specifiers[ 0 ] == "struct" || m_specifiers[ 0 ] == "class" || m_specifiers[ 0 ] == "union" )
                    return CyVariableType.BaseType.Structure;

                if ( m_specifiers[ 0 ] == "enum" )
                    return CyVariableType.BaseType.Signed;
            }

            // if we found an abstractdeclarator, we can determine the type from that and exit
            if ( basNode.m_abstractDecl != null )
            {
                // A pointer or array declarator decides the result on its own, before the base
                // specifiers are looked at.
                var type = GetTypeFromAbstractDecl( basNode.m_abstractDecl );
                return type;
            }

            // otherwise search the specifiers and language typenames
            var signed = CySigned.UNKNOWN;
            // Starts at Error, so a type name with no specifiers left is classified as Error.
            var typeBase = CyVariableType.BaseType.Error;
            // The last type keyword seen sets the base and the sign keywords set signedness. For
            // example, "long double" goes Signed then Double.
            foreach ( var m_specifier in m_specifiers )
            {
                switch ( m_specifier )
                {
                // Plain char takes the default sign only if no signed or unsigned appeared
                // earlier; a later "signed" or "unsigned" still overrides it.
                case "char":
                    typeBase = CyVariableType.BaseType.Signed;
                    if ( signed == CySigned.UNKNOWN )
                    {
                        signed = IsDefaultCharSigned ? CySigned.SIGNED : CySigned.UNSIGNED;
                    }

                    break;
                case "int":
                case "short":
                case "long":
                    typeBase = CyVariableType.BaseType.Signed;
                    break;
                case "float":
                case "double":
                    typeBase = CyVariableType.BaseType.Double;
                    break;
                case "signed":
                    typeBase = CyVariableType.BaseType.Signed;
                    signed = CySigned.SIGNED;
                    break;
                case "unsigned":
                case "_Bool":
                    typeBase = CyVariableType.BaseType.Unsigned;
                    signed = CySigned.UNSIGNED;
                    break;
                // Any other specifier, such as a typedef name, gives Error at once, which triggers
                // the ptype lookup.
                default:
                    // type not found
                    return CyVariableType.BaseType.Error;
                }
            }
            // "unsigned int" first sets Unsigned and then int sets Signed; the unsigned flag turns
            // it back into Unsigned here.
            if ( typeBase == CyVariableType.BaseType.Signed &&
                 signed == CySigned.UNSIGNED )
            {
                typeBase = CyVariableType.BaseType.Unsigned;
            }

            return typeBase;
        }

        /// <summary>
        /// Maps a parsed abstract declarator onto Pointer or Array. A pointer wrapping an array
        /// declarator counts as Array, and any other declarator gives Error.
        /// </summary>
        private static CyVariableType.BaseType GetTypeFromAbstractDecl( CyCAbstractDeclarator absDecl )
        {
            var ptr = absDecl as CyCPointer;
            if ( ptr != null )
            {
                return CyVariableType.BaseType.Pointer;
            }

            var array = absDecl as CyCArrayAbstractDeclarator;
            if ( array != null )
            {
                return CyVariableType.BaseType.Array;
            }

            var ptr2 = absDecl as CyCPointerToDirectAbstractDeclarator;
            if ( ptr2 != null )
            {
                if ( ptr2.m_directAbstractDeclarator is CyCArrayAbstractDeclarator )
                    return CyVariableType.BaseType.Array;
                return CyVariableType.BaseType.Pointer;
            }

            return CyVariableType.BaseType.Error;
        }

        #region Callbacks
        // all the code below expects a command to return an error condition and a type

        private void Callback( CyErr err, Object client, CyReturnedData data )
        {
            // ignore the result and error
        }

        /// <summary>
        /// Simulator path only. After the load succeeds the state becomes TargetLoaded and
        /// PerformRun starts execution with GDB's Run. A failed load reaches the caller through the
        /// run callback, which leaves the state unchanged on error.
        /// </summary>
        protected virtual void LoadCallback<T>( CyErr err, CyPair<CyCallbackAssoc<T>, CyRunDebugTill> client )
        {
            var runTo = client.Second;
            if ( err.IsOk )
            {
                m_state = BackendState.TargetLoaded;
                PerformRun<T>( runTo, m_interface.Run<CyCallbackAssoc<T>>, client.First );
            }
            else
            {
                NoReplyResultRunCallback( err, client.First );
            }
        }

        /// <summary>
        /// Runs on the interface's thread. Success sets TargetTypeSet for the simulator or Stopped
        /// for hardware, and failure goes to the error callback. The finally block always records
        /// err and wakes StartGdb, even if the error callback throws.
        /// </summary>
        private void SetTargetCallback( CyErr err, CyCallbackAssoc<Object, SetTargetState> client )
        {
            try
            {
                if ( err.IsOk )
                {
                    if ( m_device is Simulator.CyIssTarget )
                    {
                        m_state = BackendState.TargetTypeSet;
                    }
                    else
                    {
                        m_state = BackendState.Stopped;
                    }
                }
                else
                {
                    m_errCb( err.Message, String.Empty );
                }
            }
            finally
            {
                // let the waiting thread know the target has been set
                lock ( m_lock )
                {
                    // This needs the lock that StartGdb holds until it calls Monitor.Wait, so the
                    // result is stored only once StartGdb is waiting.
                    client.ClientData.Error = err;
                    Monitor.PulseAll( m_lock );
                }
            }
        }

        /// <summary>
        /// Common completion for commands that return data. A null association or callback silently
        /// drops the result.
        /// </summary>
        protected virtual void ReturnedDataResultCallback<Tdata, Ttag>( CyErr err, CyCallbackAssoc<Tdata, Ttag> client, Tdata data )
        {
            if ( client != null )
            {
                if ( client.Callback != null )
                {
                    var returnData = new CyCompletedCommandStatus<Tdata, Ttag>( client.ClientData, err, data );
                    client.Callback.Invoke( returnData );
                }
            }
        }

        /// <summary>
        /// Kept separate so subclasses can adjust register data before it is forwarded.
        /// </summary>
        protected virtual void ReturnedRegistersCallback<Ttag>( CyErr err, CyCallbackAssoc<CyReturnedRegisters, Ttag> client, CyReturnedRegisters data )
        {
            ReturnedDataResultCallback( err, client, data );
        }

        /// <summary>
        /// Common completion for commands that return no data; null associations or callbacks are
        /// ignored.
        /// </summary>
        protected virtual void NoReplyResultCallback<Ttag>( CyErr err, CyCallbackAssoc<Ttag> client )
        {
            if ( client != null )
            {
                if ( client.Callback != null )
                {
                    var data = new CyCompletedCommandStatus<Ttag>( client.ClientData, err );
                    client.Callback.Invoke( data );
                }
            }
        }

        /// <summary>
        /// Marks the target as running only when GDB accepted the command; failures leave the state
        /// unchanged.
        /// </summary>
        protected virtual void NoReplyResultRunCallback<Ttag>( CyErr err, CyCallbackAssoc<Ttag> client )
        {
            if ( err.IsOk )
            {
                m_state = BackendState.Running;
            }

            NoReplyResultCallback( err, client );
        }

        /// <summary>
        /// With frames at 0x10100 and 0x10200 and an offset of 0x10000, m_parentAddr becomes 0x200.
        /// A one-frame stack gives 0. A null reply leaves the previous value.
        /// </summary>
        protected virtual void GetCallStackResultCallback<Ttag>( CyErr err, CyCallbackAssoc<CyReturnedCallStack, Ttag> client, CyReturnedCallStack data )
        {
            if ( data != null )
            {
                m_parentAddr = data.CallStack.Length > 1 ? data.CallStack[ 1 ].Address - m_hardware.CodeSpace.First.DebuggerAddress : 0;
            }

            ReturnedDataResultCallback( err, client, data );
        }

        /// <summary>
        /// The offset is stripped only on success. The first frame after the target is set becomes
        /// the stop location and moves the state to Stopped; later frame queries leave m_stopLoc
        /// alone.
        /// </summary>
        protected virtual void GetStackFrameResultCallback<Ttag>( CyErr err, CyCallbackAssoc<CyReturnedBreakPoint, Ttag> client, CyReturnedBreakPoint data )
        {
            if ( err.IsOk )
            {
                data = FormatBreakpoint( data );
            }

            if ( m_stopLoc == null )
            {
                m_state = BackendState.Stopped;
                m_stopLoc = data;
            }

            ReturnedDataResultCallback( err, client, data );
        }

        /// <summary>
        /// Translates GDB variable object names in the changed list back to front-end keys. Entries
        /// that parse as integers pass through unchanged, a name cached under several keys yields
        /// each key, and unmatched names are dropped. On error the caller gets an empty list.
        /// </summary>
        protected virtual void VarUpdateCallback<Ttag>( CyErr err, CyCallbackAssoc<CyReturnedVariableList, Ttag> client, CyReturnedVariableList data )
        {
            if ( client != null )
            {
                if ( client.Callback != null )
                {
                    var newVars = new CyVector<String>( );
                    if ( err.IsOk )
                    {
                        for ( var i = 0; i < data.Variables.Length; i++ )
                        {
                            if ( CyBasic.IsParsableIntegerX( data.Variables[ i ] ) )
                            {
                                newVars.Add( data.Variables[ i ] );
                            }
                            else
                            {
                                foreach ( var kvp in m_varMap )
                                {
                                    if ( data.Variables[ i ] == kvp.Value.Name )
                                    {
                                        newVars.Add( kvp.Key );
                                    }
                                }
                            }
                        }
                    }

                    var nvl = new CyReturnedVariableList( newVars.ToArray( ) );
                    var returnData = new CyCompletedCommandStatus<CyReturnedVariableList, Ttag>( client.ClientData, err, nvl );
                    client.Callback.Invoke( returnData );
                }
            }
        }

        /// <summary>
        /// Caches the new variable object under its expression, replacing any earlier entry, and
        /// then fetches its value. A creation error reaches the caller with no data.
        /// </summary>
        private void VarCreateCallback<T>( CyErr err, CyCallbackAssoc<CyReturnedVariable, T> client, CyReturnedVariableType data )
        {
            if ( err.IsOk )
            {
                var boundData = new CyPair<CyCallbackAssoc<CyReturnedVariable, T>, CyReturnedVariableType>( client, data );
                m_varMap[ data.Expression ] = data;
                err = m_interface.VarGetData<CyPair<CyCallbackAssoc<CyReturnedVariable, T>, CyReturnedVariableType>>( data.Expression, data.Name, !data.HasAddress, VarDataCallback, boundData );
            }
            else
            {
                ReturnedDataResultCallback( err, client, null );
            }
        }

        /// <summary>
        /// Resolves the type name first. Registers use "register". Types the classifier cannot
        /// place, other than register and unknown, are sent to GDB's ptype, whose reply continues
        /// in VarDataCallback2 with the expanded type. Everything else goes to VarDataCallback2
        /// directly.
        /// </summary>
        private void VarDataCallback<T>( CyErr err, CyPair<CyCallbackAssoc<CyReturnedVariable, T>, CyReturnedVariableType> client, CyReturnedValueType data )
        {
            if ( err.IsOk )
            {
                var typeName = client.Second.Expression.StartsWith( "$" ) ? "register" : client.Second.Type;
                var typeBase = GetVariableBaseType( typeName );
                if ( typeBase == CyVariableType.BaseType.Error &&
                     typeName != "register" &&
                     typeName != "unknown" )
                {
                    // i think its a type defined in the */debug_abbrev section.  need to get the details from gdb
                    err = m_interface.Ptype<Tuple<CyCallbackAssoc<CyReturnedVariable, T>, CyReturnedVariableType, CyReturnedValueType>>( typeName, VarDataCallback2, Tuple.Create<CyCallbackAssoc<CyReturnedVariable, T>, CyReturnedVariableType, CyReturnedValueType>( client.First, client.Second, data ) );

                    if ( err.IsNotOk )
                    {
                        // pass error through
                        ReturnedDataResultCallback( err, client.First, null );
                    }
                }
                else
                {
                    VarDataCallback2( err, Tuple.Create<CyCallbackAssoc<CyReturnedVariable, T>, CyReturnedVariableType, CyReturnedValueType>( client.First, client.Second, data ), typeName );
                }
            }
            else
            {
                ReturnedDataResultCallback( err, client.First, null );
            }
        }

        /// <summary>
        /// Builds the returned variable. Size and address come from the variable object when it has
        /// an address, and otherwise from the value reply. Pointer values are rewritten as
        /// front-end addresses. Each child is cached so that a later VarGetData on it skips
        /// VarCreate.
        /// </summary>
        private void VarDataCallback2<T>( CyErr err, Tuple<CyCallbackAssoc<CyReturnedVariable, T>, CyReturnedVariableType, CyReturnedValueType> client, String type )
        {
            CyReturnedVariable newvar = null;
            var pc = client.Item3;

            Int32 size;
            String address;
            if ( client.Item2.HasAddress )
            {
                size = client.Item2.Size;
                address = client.Item2.Address;
            }
            else
            {
                size = pc.Size;
                address = pc.Address;
            }

            // handle code pointers in the debugging data
            var value = pc.Value;
            // A null type, for example from a ptype reply without text, falls back to the same
            // register/declared-type choice that VarDataCallback made.
            type = (type != null) ? type : client.Item2.Expression.StartsWith( "$" ) ? "register" : client.Item2.Type;
            // Runs of whitespace become single spaces, so multi-line ptype output still matches
            // the classifier's regexes.
            type = Regex.Replace( type, @"\s+", " " );
            var var = new CyVariableType( type, GetVariableBaseType( type ) );
            // If the pointer value cannot be converted, the raw GDB value is kept.
            if ( CyVariableType.BaseType.Pointer == var.TypeBase )
            {
                ZalroVioAddress addr;
                var res = DeviceHardware.CreateAddressFromBackend( pc.Value, out addr );
                if ( res.IsOk )
                {
                    value = addr.ToString( "D" );
                }
            }

            ZalroVioAddress addr1;
            // An address that cannot be converted is reported as null rather than failing the
            // whole request.
            if ( DeviceHardware.CreateAddressFromBackend( address, out addr1 ).IsNotOk )
            {
                addr1 = null;
            }

            {
                newvar = new CyReturnedVariable( client.Item2.Expression,
                                                 client.Item2.Name,
                                                 var,
                                                 value,
                                                 pc.Components,
                                                 pc.Editable,
                                                 addr1,
                                                 size
                                                 );

                foreach( var child in pc.Components)
                {
                    Int32 index = 0;
                    // Numeric child expressions become index paths and the rest become member
                    // paths. For example, parent "arr" with child "2" gives "arr[2]", and parent
                    // "s" with child "x" gives "s.x".
                    var childvar = Int32.TryParse(child.Expression, out index ) ? client.Item2.Expression + '[' + index + ']' : client.Item2.Expression + "." + child.Expression;
                    m_varMap[ childvar ] = new CyReturnedVariableType( child.Name, childvar, child.Type, child.NumChildren );
                }
            }

            ReturnedDataResultCallback( err, client.Item1, newvar );
        }


        /// <summary>
        /// On success it stores GDB's breakpoint data on m_tmpBpt for BreakPointHit's address
        /// check, then runs the stored Continue, Step or Next with the run callback. A set failure
        /// clears m_tmpBpt. Either kind of failure goes to the caller's callback.
        /// </summary>
        private void TmpBreakpointSetCallback<Ttag>( CyCompletedCommandStatus<CyReturnedBreakPoint, CyPair<ExecDelegate<Ttag>, CyCallbackAssoc<Ttag>>> st )
        {
            CyErr err = st.Error;
            if ( err.IsOk )
            {
                m_tmpBpt.BackendData = st.Data;
                var newAssoc = new CyCallbackAssoc<Ttag>( st.Tag.Second.Callback, st.Tag.Second.ClientData );
                // A new association is built so that the run callback completes with the caller's
                // original callback and tag.
                err = st.Tag.First( NoReplyResultRunCallback, newAssoc );
            }
            else
            {
                m_tmpBpt = null;
            }

            if ( err.IsNotOk )
            {
                // error, pass it through to the slot callback
                st.Tag.Second.Callback.Invoke( new CyCompletedCommandStatus<Ttag>( st.Tag.Second.ClientData, err ) );
            }
        }

        /// <summary>
        /// The removal result is not inspected; the stop is reported after a breakpoint-list
        /// refresh, or at once if that query cannot be sent.
        /// </summary>
        private void RemoveBreakpointCallback( CyCompletedCommandStatus<CyReturnedBreakPoint> st )
        {
            //send the breakpoint data along with the error for later
            var bpData = new CyCallbackAssoc<CyReturnedBreakpointInfo, CyReturnedBreakPoint>( BreakpointListData, st.Tag );
            // The stop location travels as the tag, so BreakpointListData can finish the stop once
            // the list arrives.
            CyErr err = m_interface.GetBreakpointList( ReturnedDataResultCallback, bpData );
            if ( err.IsNotOk )
            {
                FinishBreakPointHit( st.Tag );
            }
        }

        /// <summary>
        /// Rebuilds the hit counts and the cached list from GDB's reply. On error the cache is
        /// cleared, so the next GetBreakpointList asks GDB again. The stop is reported either way.
        /// </summary>
        private void BreakpointListData( CyCompletedCommandStatus<CyReturnedBreakpointInfo, CyReturnedBreakPoint> st )
        {
            m_breakpointHitCounts.Clear( );
            if ( st.IsOK )
            {
                m_breakpointInfo = st.Data;
                foreach ( var breakPointInfo in st.Data.BreakpointHitInfo )
                {
                    // BackendTag is the boxed GDB breakpoint number, the same key
                    // SetBreakpointHitCount looks up.
                    m_breakpointHitCounts.Add( (Int32)breakPointInfo.BackendTag, breakPointInfo.HitTimes );
                }
            }
            else
            {
                m_breakpointInfo = null;
            }

            FinishBreakPointHit( st.Tag );
        }

        /// <summary>
        /// Final step of every reported stop: sets Stopped, records the location for stepping, then
        /// calls the stop callback.
        /// </summary>
        private void FinishBreakPointHit( CyReturnedBreakPoint bp )
        {
            m_state = BackendState.Stopped;
            m_stopLoc = bp;
            if ( m_stopCb != null )
            {
                m_stopCb.Invoke( bp );
            }
        }
        #endregion

        #region Helpers
        // formats the supplied breakpoint accounting for the design's flash start address
        private CyReturnedBreakPoint FormatBreakpoint( CyReturnedBreakPoint bp )
        {
            // With debugger offset 0x10000, a GDB address of 0x10120 becomes 0x120; the stop
            // reason is copied across.
            UInt64 address = bp.Address - m_hardware.CodeSpace.First.DebuggerAddress;
            return new CyReturnedBreakPoint( bp.FileName, bp.LineNumber, address, bp.FunctionName, bp.BackendTag ) { Reason = bp.Reason };
        }

        /// <summary>
        /// MainStart sets a temporary breakpoint on MainFunctionName and starts cmd once GDB
        /// confirms it. PowerOnReset does not run at all: it reports completion, then reads the
        /// current frame and sends it to the stop callback. Run and any other value start cmd
        /// directly.
        /// </summary>
        private CyErr PerformRun<T>( CyRunDebugTill runTo, CyStartRun<CyCallbackAssoc<T>> cmd, CyCallbackAssoc<T> assoc )
        {
            CyErr err;
            switch ( runTo )
            {
            // Running stops at main through a temporary breakpoint, and the run starts only once
            // gdb has confirmed it. If the breakpoint fails to set, the caller's callback gets the
            // error.
            case CyRunDebugTill.MainStart:
                // set a temporary breakpoint on main and run once it is set
                CyCommandComplete<CyReturnedBreakPoint, Object> mainCb = delegate ( CyCompletedCommandStatus<CyReturnedBreakPoint, Object> status )
                {
                    if ( status.Error.IsOk )
                    {
                        cmd( NoReplyResultRunCallback, assoc );
                    }
                    else
                    {
                        NoReplyResultCallback( status.Error, assoc );
                    }
                };
                // The breakpoint request uses a null tag; the caller's association is kept only by
                // the delegate.
                err = SetBreakpoint<Object>( mainCb, null, new CyFunctionBreakpoint( MainFunctionName, /*temporary*/ true, 0, "" ) );
                break;
            case CyRunDebugTill.PowerOnReset:
                // report completion and stop at the current location
                NoReplyResultCallback( CyErr.Ok, assoc );
                // m_stopCb is invoked without a null check here, so Attach must have supplied it.
                CyCommandComplete<CyReturnedBreakPoint, Object> breakCb = delegate ( CyCompletedCommandStatus<CyReturnedBreakPoint, Object> st )
                {
                    if ( st.Error.IsOk )
                    {
                        m_stopLoc = st.Data;
                        m_state = BackendState.Stopped;
                        m_stopCb.Invoke( m_stopLoc );
                    }
                    else
                    {
                        m_stopCb.Invoke( CyReturnedBreakPoint.DATA_ERROR );
                    }
                };
                // GetStackFrame's own callback formats the frame and may already record it as the
                // stop location before this delegate runs.
                err = GetStackFrame<Object>( breakCb, null );
                break;
            case CyRunDebugTill.Run:
            default:
                // The state becomes Running only once GDB accepts the command.
                err = cmd( NoReplyResultRunCallback, assoc );
                break;
            }

            return err;
        }

        /// <summary>
        /// Returns Ok when no interface exists; otherwise returns the result of Disconnect.
        /// </summary>
        private CyErr StopGdb( )
        {
            CyErr err = CyErr.Ok;

            if ( m_interface != null )
            {
                err = m_interface.Disconnect( );
            }

            return err;
        }

        /// <summary>
        /// The interface, state, program data and variable map are cleared only if Disconnect
        /// succeeded; a failed disconnect leaves them as they were and returns the error. The
        /// termination callback fires only when notifyTerminated is true.
        /// </summary>
        private CyErr EndDebugSession( Boolean notifyTerminated )
        {
            var err = StopGdb( );
            if ( err.IsOk )
            {
                // The per-path cache in m_programDatas is kept; only the active program data is
                // dropped.
                ProgramData = null;

                if ( m_interface != null )
                    m_interface.Dispose( );
                m_interface = null;
                m_state = BackendState.NoInterface;
                m_varMap.Clear( );
                if ( m_termCb != null )
                {
                    if ( notifyTerminated )
                    {
                        m_termCb.Invoke( );
                    }
                }
            }

            return err;
        }

        /// <summary>
        /// Every target command calls this first. Any state other than NoInterface is accepted,
        /// including Running.
        /// </summary>
        private CyErr CheckState( )
        {
            if ( m_state != BackendState.NoInterface )
                return CyErr.Ok;

            return new CyErr( "The operation cannot be performed because the GDB interface is not connected" );
        }
        #endregion
    }

}
