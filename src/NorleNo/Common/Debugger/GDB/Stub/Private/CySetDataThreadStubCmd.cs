/*
 * Answers packets keyed by the Hg prefix with the empty packet, which GDB treats as an unsupported
 * request. It completes before returning and never contacts the target.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CySetDataThreadStubCmd : CyStubCmd
    {
        public static readonly byte[] Key = Encoding.ASCII.GetBytes("Hg");

        public CySetDataThreadStubCmd(CyGdbRspPacket packet)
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
