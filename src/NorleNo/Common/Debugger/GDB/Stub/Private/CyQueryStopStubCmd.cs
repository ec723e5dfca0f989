/*
 * Answers the "?" stop-reason query at once with the fixed DEFAULT_STOP_PACKET, without asking the
 * target whether or why it stopped.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    class CyQueryStopStubCmd : CyStubCmd
    {
        public CyQueryStopStubCmd(CyGdbRspPacket packet) : 
            base(packet)
        {
        }
        
        public static readonly Regex RegEx = new Regex(@"^[?]$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_cb = cb;
            m_result = CyGdbRspPacket.DEFAULT_STOP_PACKET;
            m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }
    }
}
