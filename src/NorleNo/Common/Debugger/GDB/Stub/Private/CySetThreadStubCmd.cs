/*
 * Handles the GDB H packet, which selects a thread. It parses the thread id and answers OK for
 * accepted ids and the default error packet for any other. The callback is always invoked with
 * success before Execute returns, and the target is never contacted.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System;
    using System.Diagnostics;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CySetThreadStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex(@"^H[c,s,g,G,m,M][\-]?[0-9]+$",
                                                       RegexOptions.Compiled | RegexOptions.Singleline);

        public CySetThreadStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            uint pid;
            // 0x2D is a minus sign. When it is present, the digits start one byte later and the
            // offset of 3 marks the value as negative in the check below.
            int offset = this.m_packet.Payload[2] == 0x2D ? 3 : 2;
            byte[] val = new byte[this.m_packet.Payload.Length - offset];
            Array.Copy(this.m_packet.Payload, offset, val, 0, val.Length);
            byte[] bVal;
            // The digits are decoded as hex and reversed, as in the other parsers here.
            ZalroVioUtil.FromHex(val, out bVal);
            Array.Reverse(bVal);
            pid = ZalroVioUtil.CreateNumber(bVal);

            // -1 - all threads
            // 0 - any thread
            if (pid == 0 || (pid == 1 && offset == 3) || pid == (ulong)Process.GetCurrentProcess().Id)
            {
                // Besides 0 and -1 (seen as 1 with the minus present), a value equal to the id of
                // the running debugger process is also accepted.
                this.m_result = CyGdbRspPacket.OK_PACKET;
            }
            else
            {
                this.m_result = CyGdbRspPacket.DEFAULT_ERROR_PACKET;
            }

            this.m_cb = cb;

            this.m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }

        #endregion
    }
}
