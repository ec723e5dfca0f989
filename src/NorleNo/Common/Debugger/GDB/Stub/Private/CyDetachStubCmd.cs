namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    /// <summary>
    /// Detaches with OK (the detach is done; an empty reply would tell GDB detaching is not
    /// supported) and leaves the target as it is.
    /// </summary>
    class CyDetachStubCmd : CyStubCmd
    {
        public CyDetachStubCmd(CyGdbRspPacket packet) : 
            base(packet)
        {
        }
        
        public static readonly Regex RegEx = new Regex(@"^D$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_cb = cb;
            m_result = CyGdbRspPacket.OK_PACKET;
            m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }
    }
}
