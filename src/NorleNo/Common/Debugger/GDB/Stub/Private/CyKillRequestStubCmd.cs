/*
 * Answers "k" with OK at once and leaves the target as it is. It calls the given cb directly and
 * does not store it in m_cb.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    class CyKillRequestStubCmd : CyStubCmd
    {
        public CyKillRequestStubCmd(CyGdbRspPacket packet) : 
            base(packet)
        {
        }
        
        public static readonly Regex RegEx = new Regex(@"^k$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_result = CyGdbRspPacket.OK_PACKET;
            cb(this, CyErr.Ok);
            return CyErr.Ok;
        }

    }
}
