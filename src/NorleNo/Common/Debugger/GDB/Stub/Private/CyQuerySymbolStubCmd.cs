/*
 * Answers "qSymbol::" with OK at once, which tells GDB the stub needs no symbol values looked up.
 * Nothing is stored or sent to the target.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    class CyQuerySymbolStubCmd : CyStubCmd
    {
        public CyQuerySymbolStubCmd(CyGdbRspPacket packet) : 
            base(packet)
        {
        }
        
        public static readonly Regex RegEx = new Regex(@"^qSymbol::$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_cb = cb;
            m_result = CyGdbRspPacket.OK_PACKET;
            m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }
    }
}
