using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.Private;

namespace NorleNo.Common.Debugger.GDB.Stub
{
    /// <summary>
    ///     Manages a CyGdbRspInterface.
    /// </summary>
    internal class CyGdbRspInterface : IDisposable
    {
        /// <summary>
        ///     Successfully received and understood a packet
        /// </summary>
        private const byte ACK_SUCC_CHAR = 43;

        /// <summary>
        ///     Failed to understand the packet. Retransmit it.
        /// </summary>
        private const byte ACK_FAIL_CHAR = 45;

        /// <summary>
        /// The ctrl c data
        /// </summary>
        private static readonly byte[] CTRL_C_DATA = Encoding.ASCII.GetBytes("$CTRL_C#d7");

        /// <summary>
        /// The ctrl c packet
        /// </summary>
        private static readonly CyGdbRspPacket CTRL_C_PACKET = CyGdbRspPacket.ParseExistingPacket(CTRL_C_DATA);

        /// <summary>
        ///     The ctrl c
        /// </summary>
        private const byte CTRL_C = 0x03;

        /// <summary>
        ///     Signal number given in stop replies, as two hex digits: SIGTRAP.
        /// </summary>
        internal const string SigVal = "05";


        /// <summary>
        ///     The reader
        /// </summary>
        private Stream m_reader;

        /// <summary>
        ///     The _running command
        /// </summary>
        private CyStubCmd m_runningCmd;

        /// <summary>
        ///     The _finished command
        /// </summary>
        private CyStubCmd m_finishedCmd;

        /// <summary>
        ///     The shared lock, used to lock <see cref="m_runningCmd"/> and <see cref="m_finishedCmd"/>.
        /// </summary>
        private readonly object m_sharedLock = new object();

        /// <summary>
        ///     The target interface to communicate with
        /// </summary>
        private CyTargetInterface m_target;

        /// <summary>
        ///     The writer
        /// </summary>
        private Stream m_writer;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CyGdbRspInterface"/> class.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="writer">The writer.</param>
        /// <param name="target">The target.</param>
        public CyGdbRspInterface(Stream reader, Stream writer, CyTargetInterface target)
        {
            m_writer = writer;
            m_reader = reader;
            m_target = target;
        }

        /// <summary>
        ///     Starts trying to communicate with gdb by reading packets and parsing command packets.
        /// </summary>
        public void Start()
        {
            var buffer = new List<byte>(20);
            try
            {
                // The target error is only checked between packets, so a target failure takes
                // effect once the current packet is handled.
                while (m_target.Error.IsOk)
                {
                    bool closed = false;

                    // try to read a packet from gdb
                    while (!CyGdbRspPacket.ValidStructure(buffer.ToArray()))
                    {
                        int n;
                        try
                        {
                            n = m_reader.ReadByte();
                        }
                        catch (ObjectDisposedException)
                        {
                            // The reader may be closed from CommandFinished on another thread
                            // after a fatal error, so a disposed stream is treated the same as end
                            // of stream.
                            n = -1;
                        }

                        // End of stream means gdb went away, so the loop exits without sending
                        // anything more.
                        if (n == -1)
                        {
                            closed = true;
                            break;
                        }

                        var b = (byte) n;
                        // A '+' outside a packet is gdb acknowledging one of our replies; it needs
                        // no action and is dropped here.
                        if ((b != ACK_SUCC_CHAR) || (buffer.Count != 0))
                        {
                            if ((b == ACK_FAIL_CHAR) && (buffer.Count == 0))
                            {
                                // A '-' outside a packet means gdb wants the last reply again;
                                // only the last completed command's result can be resent, so
                                // nothing is sent before the first command finishes.
                                lock (m_sharedLock)
                                {
                                    if (m_finishedCmd != null)
                                    {
                                        // resend the last response
                                        Write(m_finishedCmd.Result.FullContents);
                                    }
                                }
                            }
                            else if (b == CTRL_C && (buffer.Count == 0))
                            {
                                // halt exec right away
                                var haltCommand = new CyControlCStubCmd(CTRL_C_PACKET);
                                // Ctrl-C arrives as a bare 0x03 byte, not a packet, so it is acted
                                // on at once instead of being buffered; its reply comes back
                                // through CommandFinished.
                                haltCommand.Execute(this, m_target, CommandFinished);
                            }
                            else if (((b == '$') && (buffer.Count == 0)) || (buffer.Count > 0))
                            {
                                // either begin packet or append to packet
                                buffer.Add(b);
                            }

                            // else, ignore chars outside of a packet
                            else if (((b != '\r') && (b != '\n')) || (buffer.Count != 0))
                            {
                                // invalid first char, invalid char following a packet, or invalid char within a packet
                                Write(ACK_FAIL_CHAR);

                                // The partial packet is dropped after a '-', so the next '$'
                                // starts a fresh packet.
                                buffer.Clear();
                            }
                        }
                    }

                    if (closed)
                    {
                        break;
                    }

                    var newPacket = CyGdbRspPacket.ParseExistingPacket(buffer.ToArray());
                    // Every complete packet is acknowledged before its command runs; an invalid
                    // checksum gets '-' so gdb retransmits.
                    Write(newPacket.IsValid ? ACK_SUCC_CHAR : ACK_FAIL_CHAR);
                    buffer.Clear();

                    if (newPacket.IsValid)
                    {
                        // A kill request ends the session after the ack, with no reply packet.
                        if ((newPacket.Payload.Length == 1) && (newPacket.Payload[0] == 'k'))
                            // Kill
                        {
                            break;
                        }

                        // get new command from the packet
                        bool lockWasTaken = false;
                        try
                        {
                            // The lock is held across Execute so a completion callback on another
                            // thread cannot run before m_runningCmd is assigned. Monitor is
                            // reentrant, so a command that completes synchronously on this thread
                            // can still enter CommandFinished.
                            Monitor.Enter(m_sharedLock, ref lockWasTaken);
                            m_runningCmd = CyStubCmdTable.GetCommand(newPacket);
                            CyErr err = m_runningCmd.Execute(this, m_target, CommandFinished);
                            if (err.IsNotOk)
                            {
                                // Execute reported failure without calling back, so the error
                                // reply is produced here.
                                CommandFinished(m_runningCmd, err);
                                m_runningCmd = null;
                            }
                        }
                        finally
                        {
                            if (lockWasTaken)
                            {
                                Monitor.Exit(m_sharedLock);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any unexpected exception ends the session and is only reported to stderr.
                WriteError(new CyErr(ex));
            }

            // A target error that stopped the loop is reported as well.
            if (m_target.Error.IsNotOk)
            {
                WriteError(m_target.Error);
            }
        }

        /// <summary>
        ///     Commands the finished.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="err">The error.</param>
        private void CommandFinished(CyStubCmd cmd, CyErr err)
        {
            bool lockWasTaken = false;
            try
            {
                Monitor.Enter(m_sharedLock, ref lockWasTaken);
                // Only the completion that matches the current request is written and remembered
                // for resend.
                if ((m_runningCmd != null) && cmd.Request.Equals(m_runningCmd.Request))
                {
                    m_finishedCmd = cmd;
                    m_runningCmd = null;
                    if (err.IsOk)
                    {
                        Write(cmd.Result.FullContents);
                    }
                    else
                    {
                        // The error goes to stderr for the user, and gdb still gets a reply so it
                        // does not wait forever.
                        WriteError(err);

                        // Send error packet
                        Write(CyGdbRspPacket.DEFAULT_ERROR_PACKET.FullContents);

                        if (cmd.IsFatalError)
                        {
                            // Closing the reader ends Start: the next ReadByte returns -1 or
                            // throws ObjectDisposedException, and both set closed.
                            if (m_reader != null)
                            {
                                m_reader.Close();
                            }
                        }
                    }
                }
            }
            finally
            {
                if (lockWasTaken)
                {
                    Monitor.Exit(m_sharedLock);
                }
            }
        }

        /// <summary>
        ///     Writes the responses.
        /// </summary>
        /// <param name="packet">The responses.</param>
        public CyErr Write(CyGdbRspPacket packet)
        {
            CyErr err;
            bool lockWasTaken = false;
            try
            {
                // Taking the lock keeps packets written from outside from interleaving with
                // replies written in CommandFinished.
                Monitor.Enter(m_sharedLock, ref lockWasTaken);
                err = Write(packet.FullContents);
            }
            finally
            {
                if (lockWasTaken)
                {
                    Monitor.Exit(m_sharedLock);
                }
            }
            return err;
        }

        /// <summary>
        ///     Writes the specified response.
        /// </summary>
        /// <param name="response">The response.</param>
        private CyErr Write(byte[] response)
        {
            CyErr err = CyErr.Ok;
            // After Dispose the writer is null, so writes return an error instead of throwing.
            if ((m_writer != null) && m_writer.CanWrite)
            {
                m_writer.Write(response, 0, response.Length);
                m_writer.Flush();
            }
            else
            {
                err = new CyErr("Writer closed");
            }

            return err;
        }

        /// <summary>
        ///     Writes the specified response.
        /// </summary>
        /// <param name="response">The response.</param>
        private CyErr Write(byte response)
        {
            CyErr err = CyErr.Ok;
            if ((m_writer != null) && m_writer.CanWrite)
            {
                m_writer.WriteByte(response);
                m_writer.Flush();
            }
            else
            {
                err = new CyErr("Writer closed");
            }

            return err;
        }

        /// <summary>
        ///     Writes any exceptions that occurred from the specified err.
        /// </summary>
        /// <param name="err">The err.</param>
        public static void WriteError(CyErr err)
        {
            // An Ok error prints nothing, so any result can be passed in.
            if (err.IsNotOk)
            {
                Console.Error.WriteLine(err.Message);
            }
        }

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Releases unmanaged resources and performs other cleanup operations before the
        ///     <see cref="CyGdbRspInterface" /> is
        ///     reclaimed by garbage collection.
        /// </summary>
        ~CyGdbRspInterface()
        {
            // Dispose(false) releases nothing, since this class holds only managed references.
            Dispose(false);
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="wasUser">
        ///     <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only
        ///     unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                bool lockWasTaken = false;
                try
                {
                    // Fields are cleared under the lock so a completion callback does not see them
                    // half-cleared.
                    Monitor.Enter(m_sharedLock, ref lockWasTaken);
                    m_reader = null;
                    m_writer = null;
                    m_target = null;
                    m_runningCmd = null;
                    m_finishedCmd = null;
                }
                finally
                {
                    if (lockWasTaken)
                    {
                        Monitor.Exit(m_sharedLock);
                    }
                }
            }
        }
    }
}
