/*
 * Host side of a two-pipe link to a stub process. Call CreatePipes, then WaitForPipeConnections,
 * then queue commands, then Close. The public request methods each wrap their arguments in a pipe
 * command and queue it. A writer thread sends one queued command at a time and waits until the
 * reader thread gets a reply line starting with 'c', hands it to that command and clears
 * RunningCommand. State shared by both threads and callers lives in m_shared, which is also the
 * monitor used to wake the writer. Every ParseReply runs under the caller-supplied backend lock,
 * and the shown code never holds that lock and m_shared at the same time.
 */
using NorleNo.Common.Base;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace NorleNo.Common.Debugger.GDB.Stub.PipeInterface
{
    public class CyHostPipeInterface
    {
        /// <summary>
        /// Every field here is read and written only under lock(m_shared). The same object is the
        /// Wait/PulseAll monitor between callers, the reader and the writer.
        /// </summary>
        private class CyPipeSharedVariables
        {
            /// <summary>
            /// Non-null while a command has been written and its 'c' reply has not arrived. The
            /// writer sends nothing else during that time.
            /// </summary>
            public CyPipeCmd RunningCommand;
            /// <summary>
            /// Set by Close and cleared by CreatePipes. While it is true, queued commands fail at
            /// once and a waiting writer returns.
            /// </summary>
            public bool AbortThread;
            public IList<CyPipeCmd> CmdQueue = new List<CyPipeCmd>();
            /// <summary>
            /// Created only when the app runs with "-dbglog". It records each line sent to and
            /// received from the stub.
            /// </summary>
            public StreamWriter Logwriter;
        }

        /// <summary>
        /// Names are from the host's side: the host writes to the output pipe and reads the input
        /// pipe. Both get the current process id appended, so process 1234 uses "Cyd2StubPipe1234"
        /// and "Stub2CydPipe1234".
        /// </summary>
        const string OUTPUT_PIPE_BASE_NAME = "Cyd2StubPipe";
        const string INPUT_PIPE_BASE_NAME = "Stub2CydPipe";
        public const int PIPE_CONNECTION_TIMEOUT = 5000;

        private CyNamedPipe m_inputPipe;
        private CyNamedPipe m_outputPipe;
        private Thread m_readerThread;
        private Thread m_writerThread;
        /// <summary>
        /// Supplied by the owner. Each ParseReply in this class runs under it, so command callbacks
        /// are serialized with the owner's other work.
        /// </summary>
        private readonly Object m_backendLock;
        private CyPipeSharedVariables m_shared;

        public CyHostPipeInterface( Object backendLock )
        {
            m_shared = new CyPipeSharedVariables();
            m_backendLock = backendLock;
        }

        public string InputPipeName { get { return INPUT_PIPE_BASE_NAME + Process.GetCurrentProcess().Id.ToString();} }
        public string OutputPipeName { get { return OUTPUT_PIPE_BASE_NAME + Process.GetCurrentProcess().Id.ToString();} }

        /// <summary>
        /// Returns an error if the pipes already exist; Close sets them back to null so they can be
        /// created again.
        /// </summary>
        public CyErr CreatePipes()
        {
            if (null != m_inputPipe)
            {
                return new CyErr("Pipes already created");
            }

            CyErr err = CyErr.Ok;
            // Clears any abort left by an earlier Close so the interface accepts commands again.
            lock ( m_shared ) { m_shared.AbortThread = false; }

            m_inputPipe = new CyNamedPipe();
            err = m_inputPipe.Create( InputPipeName, CyNamedPipe.Direction.In );

            m_outputPipe = new CyNamedPipe();
            err = m_outputPipe.Create( OutputPipeName, CyNamedPipe.Direction.Out );
            return err;
        }

        /// <summary>
        /// Requires CreatePipes first. Each pipe waits up to timeout, input then output, and the
        /// reader and writer threads start only when both have connected.
        /// </summary>
        public CyErr WaitForPipeConnections( uint timeout )
        {
            CyErr err = m_inputPipe.WaitForConnection( timeout );
            if (err.IsOk)
            {
                err = m_outputPipe.WaitForConnection( timeout );

                if (err.IsOk)
                {
                    m_readerThread = CyBasic.CreateThreadWithInvariantCulture(PipeReaderThread);
                    m_readerThread.Name = "Stub host pipe Reader";
                    m_readerThread.IsBackground = true;
                    m_readerThread.Start();

                    m_writerThread = CyBasic.CreateThreadWithInvariantCulture(PipeWriterThread);
                    m_writerThread.Name = "Stub host pipe Writer";
                    m_writerThread.IsBackground = true;
                    m_writerThread.Start();

                    if (CyApp.GetCurrentApp().ContainsCommandLineArg("-dbglog"))
                    {
                        lock (m_shared)
                        {
                          // Debug logging, log calls to the stub
                          string logfile = Path.Combine( Path.GetTempPath(), "gdb_backdoor.log" );
                          // FileMode.Create replaces the log from any earlier connection.
                          m_shared.Logwriter = new StreamWriter( new FileStream( logfile, FileMode.Create, FileAccess.ReadWrite, System.IO.FileShare.ReadWrite ) );
                          m_shared.Logwriter.AutoFlush = true;
                        }
                    }
                }
            }

            return err;
        }

        /// <summary>
        /// Does nothing and returns Ok if the pipes were never created. The abort flag and PulseAll
        /// must come first so that a writer blocked in Monitor.Wait wakes up and returns before the
        /// Join calls.
        /// </summary>
        public CyErr Close(int timeout)
        {
            CyErr err = CyErr.Ok;

            if (null != m_inputPipe)
            {
                lock ( m_shared )
                {
                    m_shared.AbortThread = true;
                    Monitor.PulseAll( m_shared );   // Wake up writer thread
                }

                // The reader thread will wake up with a null line.
                m_inputPipe.Close();
                m_outputPipe.Close();

                if (null != m_readerThread)
                {
                    // Join has no time limit; it relies on the closed pipe ending the reader's
                    // ReadLine.
                    m_readerThread.Join();
                }

                if (null != m_writerThread)
                {
                    m_writerThread.Join();
                }

                // Now that the threads are down, abort all commands.
                List<CyPipeCmd> commandsToAbort = new List<CyPipeCmd>();

                // Commands are collected under m_shared but failed afterwards under m_backendLock,
                // so the two locks are never held together.
                lock (m_shared)
                {
                    if (null != m_shared.RunningCommand)
                    {
                        commandsToAbort.Add(m_shared.RunningCommand);
                        m_shared.RunningCommand = null;
                    }
                    commandsToAbort.AddRange(m_shared.CmdQueue);
                    m_shared.CmdQueue.Clear();
                }

                // Each command that was running or still queued gets this error through
                // ParseReply, so every caller hears back.
                CyRsltOrErr<string> error = CyRsltOrErr<string>.GetError("The remote target interface has been closed.");
                lock (m_backendLock)
                {
                    foreach (CyPipeCmd cmd in commandsToAbort)
                    {
                        cmd.ParseReply(error);
                    }
                }

                if (CyApp.GetCurrentApp().ContainsCommandLineArg("-dbglog"))
                {
                    lock (m_shared)
                    {
                      if (null != m_shared.Logwriter)
                      {
                          m_shared.Logwriter.Close();
                          m_shared.Logwriter = null;
                      }
                    }
                }

                m_inputPipe = null;
                m_outputPipe = null;
                m_readerThread = null;
                m_writerThread = null;
            }

            return err;
        }

        /// <summary>
        /// Checks that the stub answers by reading 1 byte at address 0. The memory result is
        /// discarded and cb receives null data.
        /// </summary>
        public CyErr Ping<Tclient>(ReturnedDataReply<object, Tclient> cb, Tclient client)
        {

            ReturnedDataReply<CyReturnedMemory, Tclient> cb2 =
                delegate(CyErr cyErr, Tclient client1, CyReturnedMemory data)
                {
                    // Just call the other callback with the common data
                    cb(cyErr, client, null);
                };

            // Just do a 1 byte read to make sure we get a response.
            CyErr err = CyErr.Ok;
            CyPipeReadMemoryCmd<Tclient> cmd = new CyPipeReadMemoryCmd<Tclient>(0, 1, cb2, client);
            QueueCommand(cmd);
            return err;
        }

        public CyErr ReadMemory<Tclient>(ulong address, ulong length, ReturnedDataReply<CyReturnedMemory, Tclient> cb, Tclient client)
        {
            CyErr err = CyErr.Ok;
            CyPipeReadMemoryCmd<Tclient> cmd = new CyPipeReadMemoryCmd<Tclient>(address, length, cb, client);
            QueueCommand(cmd);
            return err;
        }

        public CyErr WriteMemory<Tclient>(ulong address, byte[] data, ReturnedDataReply<CyReturnedMemory, Tclient> cb, Tclient client)
        {
            CyErr err = CyErr.Ok;
            CyPipeWriteMemoryCmd<Tclient> cmd = new CyPipeWriteMemoryCmd<Tclient>(address, data, cb, client);
            QueueCommand(cmd);
            return err;
        }

        public CyErr SetBreakpointDetails<Tclient>(ulong origAddr, ulong newAddr, byte mask, ReturnedDataReply<object, Tclient> cb, Tclient client)
        {
            CyErr err = CyErr.Ok;
            CyPipeBreakpointDetailsCmd<Tclient> cmd = new CyPipeBreakpointDetailsCmd<Tclient>(origAddr, newAddr, mask, cb, client);
            QueueCommand(cmd);
            return err;
        }

        /// <summary>
        /// While not aborted, the command is queued and the writer is woken. Once aborted, the
        /// command is failed right away on the calling thread, so its callback may run before this
        /// method returns.
        /// </summary>
        private void QueueCommand(CyPipeCmd cmd)
        {
            lock ( m_shared )
            {
                if (!m_shared.AbortThread)
                {
                    // Add command to queue to be executed, and signal writer thread.
                    m_shared.CmdQueue.Add(cmd);
                    Monitor.PulseAll(m_shared);
                    return;
                }
            }

            lock (m_backendLock)
            {
                cmd.ParseReply(CyRsltOrErr<string>.GetError("The remote target interface has been closed."));
            }
        }

        private void PipeReaderThread()
        {
            using (StreamReader reader = new StreamReader(m_inputPipe.PipeStream))
            {
                try
                {
                    while (true)
                    {
                        // Now block waiting for the result.
                        string line = reader.ReadLine();
                        if (null == line)       // Pipe closed
                        {
                            break;
                        }

                        // Process our message
                        CyPipeCmd cmd;
                        lock ( m_shared )
                        {
                            if (CyApp.GetCurrentApp().ContainsCommandLineArg("-dbglog"))
                            {
                                m_shared.Logwriter.WriteLine( line );
                            }
                            cmd = m_shared.RunningCommand;
                        }

                        // Only lines starting with 'c' are replies; the rest of the line after the
                        // 'c' goes to the running command. A 'c' line with no running command is
                        // dropped, and so are lines starting with any other character.
                        if (line[0] == 'c')
                        {
                            // Execute the command.  The command will know what
                            // needs to happen with the response.
                            if (null != cmd)
                            {
                                lock (m_backendLock)
                                {
                                    cmd.ParseReply(new CyRsltOrErr<string>(line.Substring(1)));
                                }
                                lock (m_shared)
                                {
                                    // Clearing RunningCommand and pulsing lets the writer send the
                                    // next command. With a queue of A then B: A is sent, then its
                                    // 'c' line triggers A.ParseReply, RunningCommand becomes null,
                                    // and B is sent.
                                    m_shared.RunningCommand = null;
                                    Monitor.PulseAll(m_shared);
                                }
                            }
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                    // pipe was disposed, just exit gracefully
                }
                catch (IOException)
                {
                    // pipe was closed??? just exit gracefully
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Sends queued commands one at a time. It waits while the queue is empty or a reply is
        /// still pending, and it checks AbortThread only when it is about to wait.
        /// </summary>
        private void PipeWriterThread()
        {
            using ( StreamWriter writer = new StreamWriter( m_outputPipe.PipeStream ) )
            {
                writer.AutoFlush = true;
                try
                {
                    while (true)
                    {
                        CyPipeCmd cmd;
                        lock ( m_shared )
                        {
                            while (m_shared.CmdQueue.Count == 0 || m_shared.RunningCommand != null)
                            {
                                if (m_shared.AbortThread)
                                {
                                    return;
                                }
                                Monitor.Wait(m_shared);
                            }
                            
                            // Set flag that a command is pending, and move it outside the lock!
                            cmd = m_shared.RunningCommand = m_shared.CmdQueue[0];
                            m_shared.CmdQueue.RemoveAt(0);

                            if (CyApp.GetCurrentApp().ContainsCommandLineArg("-dbglog"))
                            {
                                // Debug logging, log calls to the stub
                                m_shared.Logwriter.WriteLine( m_shared.RunningCommand.CommandString );
                            }
                        }

                        // The write happens outside the lock, so a slow pipe does not block
                        // QueueCommand or the reader. AutoFlush makes each command reach the stub
                        // at once.
                        writer.WriteLine(cmd.CommandString);
                    }
                }
                catch (ObjectDisposedException)
                {
                    // pipe was disposed, just exit gracefully
                }
                catch (IOException)
                {
                    // pipe was closed??? just exit gracefully
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
