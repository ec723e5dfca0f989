/*
 * Runs GDB "monitor" commands, which arrive as "qRcmd," followed by the command text in hex.
 * Execute decodes the text and hands it to the first pipe command whose CommandRegEx matches,
 * trying read memory, then write memory, then breakpoint details. That command queues its own
 * target work, and TranslateReply turns its result into the final packet.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    class CyQueryRcmdStubCmd : CyStubCmd
    {
        public CyQueryRcmdStubCmd(CyGdbRspPacket packet) : base(packet)
        {
        }
        
        public static readonly Regex RegEx = new Regex(@"^qRcmd,((?:[0-9a-fA-F]{2})+)$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_cb = cb;

            // Skips the six characters of "qRcmd,". For "monitor m1000,4", GDB sends
            // "qRcmd,6d313030302c34", which decodes to "m1000,4" and matches the read command.
            byte[] cmd = new byte[m_packet.Payload.Length - 6];
            Array.Copy(m_packet.Payload, 6, cmd, 0, cmd.Length);
            byte[] strCmd;
            ZalroVioUtil.FromHex(cmd,out strCmd);
            string cmdStr=Encoding.ASCII.GetString(strCmd);

            PipeInterface.CyPipeCmd newCmd;
            if(PipeInterface.CyPipeReadMemoryCmd<object>.CommandRegEx.IsMatch(cmdStr))
            {
                newCmd=PipeInterface.CyPipeReadMemoryCmd<object>.CreateFromString(cmdStr,TranslateReply);
            }
            else if(PipeInterface.CyPipeWriteMemoryCmd<object>.CommandRegEx.IsMatch(cmdStr))
            {
                newCmd=PipeInterface.CyPipeWriteMemoryCmd<object>.CreateFromString(cmdStr,TranslateReply);
            }
            else if(PipeInterface.CyPipeBreakpointDetailsCmd<object>.CommandRegEx.IsMatch(cmdStr))
            {
                newCmd=PipeInterface.CyPipeBreakpointDetailsCmd<object>.CreateFromString(cmdStr,TranslateReply);
            }
            else
                newCmd=null;

            // An unrecognized command sets the error packet and calls m_cb at once. A
            // recognized command replies later, through TranslateReply.
            if (newCmd != null)
            {
                newCmd.Execute(gdbIf, target);
            }
            else
            {
                // Command not recognized.
                m_result = CyGdbRspPacket.DEFAULT_ERROR_PACKET;
                m_cb(this, CyErr.Ok);
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// A failed err gives the default error packet. Otherwise the pipe command's ResultData
        /// becomes the reply, or an empty packet when ResultData is null.
        /// </summary>
        private void TranslateReply(PipeInterface.CyPipeCmd cmd, CyErr err)
        {
            m_result = err.IsNotOk ? CyGdbRspPacket.DEFAULT_ERROR_PACKET : CyGdbRspPacket.CreateNewPacket(cmd.ResultData ?? new byte[0]);
            m_cb(this, err);
        }
    }
}
