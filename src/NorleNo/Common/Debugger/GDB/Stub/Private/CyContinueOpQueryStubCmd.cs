/*
 * Answers the "vCont?" query at once with an empty packet, which tells GDB that vCont actions are
 * unsupported so it falls back to plain continue and step packets; the target is not touched.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    class CyContinueOpQueryStubCmd : CyStubCmd
    {
        public CyContinueOpQueryStubCmd(CyGdbRspPacket packet) : 
            base(packet)
        {
        }
        
        public static readonly Regex RegEx = new Regex(@"^vCont[?]$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_cb = cb;
            m_result = CyGdbRspPacket.EMPTY_PACKET;
            m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }
    }
}
