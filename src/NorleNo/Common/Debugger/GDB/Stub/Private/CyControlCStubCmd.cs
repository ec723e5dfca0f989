/*
 * Handles the "CTRL_C" pseudo-packet by setting the target's CtrlC flag when CheckTargetStatus
 * passes. It sends no reply and does not call cb; a continue command still polling sees the flag,
 * halts the target and answers instead.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    class CyControlCStubCmd : CyStubCmd
    {
        public CyControlCStubCmd(CyGdbRspPacket packet) : 
            base(packet)
        {
        }
        
        public static readonly Regex RegEx = new Regex(@"^CTRL_C$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_cb = cb;
            CyErr err = CheckTargetStatus(target);
            if(err.IsNotOk)
            {
                return err;
            }
            target.CtrlC = true;
            return err;
        }
    }
}
