/*
 * Stub side of the pipe link. It connects to the two pipes made by CyHostPipeInterface and runs a
 * reader thread that turns each incoming line into a read-memory, write-memory or
 * breakpoint-details command. It executes that command against the stored target interface. When a
 * command finishes, CommandFinishedCallback writes a line of 'c', the hex form of the result data
 * and a newline to the output pipe. That is the reply format the host's reader expects. Create
 * must run before commands arrive, and Close ends the link by closing both pipes.
 */
using NorleNo.Common.Base;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace NorleNo.Common.Debugger.GDB.Stub.PipeInterface
{
    internal class CyStubPipeInterface
    {
        const int PIPE_CONNECTION_TIMEOUT = 5000;   //time to wait before connection timeout in ms
        private CyNamedPipe m_inputPipe;
        private CyNamedPipe m_outputPipe;
        private Thread m_readerThread;
        private CyTargetInterface m_targetInterface;

        public CyStubPipeInterface()
        {
        }

        public CyErr Create(CyTargetInterface targetInterface, string inputPipename, string outputPipename)
        {
            CyErr err = CyErr.Ok;
            // Stored before the reader thread starts so the first incoming command has a target.
            m_targetInterface = targetInterface;
            
            m_inputPipe = new CyNamedPipe();
            err = m_inputPipe.ConnectToNamedPipe(inputPipename, CyNamedPipe.Direction.In);

            m_outputPipe = new CyNamedPipe();
            err = m_outputPipe.ConnectToNamedPipe(outputPipename, CyNamedPipe.Direction.Out);

            m_readerThread = CyBasic.CreateThreadWithInvariantCulture(PipeReaderThread);
            m_readerThread.Name = "Stub pipe Reader";
            m_readerThread.IsBackground = true;
            m_readerThread.Start();

            return err;
        }

        /// <summary>
        /// Closing the input pipe ends the reader's ReadLine, either as a null line or as an
        /// exception it catches. The thread is not joined here.
        /// </summary>
        public CyErr Close()
        {
            CyErr err = CyErr.Ok;
            err = m_inputPipe.Close();
            err = m_outputPipe.Close();
            m_inputPipe = null;
            m_outputPipe = null;
            m_readerThread = null;
            m_targetInterface = null;
            return err;
        }

        private void PipeReaderThread()
        {
            string line;
            CyPipeCmd pipeCommand = null;
            // With no connected input stream, the thread exits at once.
            if (null != m_inputPipe && null != m_inputPipe.PipeStream)
            {
                using (StreamReader reader = new StreamReader(m_inputPipe.PipeStream))
                {
                    try
                    {
                        while (true)
                        {
                            // Now block waiting for the result.
                            line = reader.ReadLine();
                            if (null == line)       // Pipe closed
                            {
                                break;
                            }

                            // Process our message
                            if (CyPipeReadMemoryCmd<object>.CommandRegEx.IsMatch(line))
                            {
                                pipeCommand = CyPipeReadMemoryCmd<object>.CreateFromString(line, CommandFinishedCallback);
                            }
                            else if (CyPipeWriteMemoryCmd<object>.CommandRegEx.IsMatch(line))
                            {
                                pipeCommand = CyPipeWriteMemoryCmd<object>.CreateFromString(line, CommandFinishedCallback);
                            }
                            else if (CyPipeBreakpointDetailsCmd<object>.CommandRegEx.IsMatch(line))
                            {
                                pipeCommand = CyPipeBreakpointDetailsCmd<object>.CreateFromString(line, CommandFinishedCallback);
                            }

                            if (null != pipeCommand)
                            {
                                // The client argument is null, because on this side the reply goes
                                // out through CommandFinishedCallback.
                                pipeCommand.Execute(null, m_targetInterface);
                            }
                            // Reset so that a later unmatched line does not run the previous
                            // command again.
                            pipeCommand = null;
                        }
                    }
                    catch (Exception)
                    {
                        // we are exiting, just let the thread die
                    }
                }
            }
        }

        /// <summary>
        /// Builds a single reply line: 'c', then the hex text of cmd.ResultData, then
        /// Environment.NewLine so the host's ReadLine returns it. The host strips the 'c' and
        /// passes the rest to the running command's ParseReply. The err argument is not sent, so
        /// the host sees only the data.
        /// </summary>
        private void CommandFinishedCallback( CyPipeCmd cmd, CyErr err )
        {
            // Don't care about the error code, just about the result
            CyVector<byte> analysis64Results = new CyVector<byte>();
            analysis64Results.Add((byte)'c');
            byte[] hexData;
            ZalroVioUtil.ToHex(cmd.ResultData, out hexData);
            analysis64Results.AddRange(hexData);
            analysis64Results.AddRange( Encoding.ASCII.GetBytes( Environment.NewLine ) );
            m_outputPipe.PipeStream.Write( analysis64Results.ToArray(), 0, analysis64Results.Count );
            // Flush pushes the reply out at once, because the host writer sends nothing new until
            // this line arrives.
            m_outputPipe.PipeStream.Flush();
        }
    }
}
