namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    /// <summary>
    /// The fallback for unrecognised packets; the empty reply tells the debugger the command is not
    /// supported.
    /// </summary>
    internal class CyUnkownStubCmd : CyStubCmd
    {
        public CyUnkownStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;
            this.m_result = CyGdbRspPacket.EMPTY_PACKET;

            this.m_cb(this, CyErr.Ok);
            return CyErr.Ok;
        }

        #endregion
    }
}
