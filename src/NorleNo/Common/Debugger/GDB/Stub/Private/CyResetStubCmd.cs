/*
 * Handles the GDB R packet and ignores its two hex digits. After a target status check it queues a
 * reset request, then answers OK or the default error packet depending on the reset's result.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyResetStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex(@"^R[a-fA-F0-9]{2,2}$",
                                                       RegexOptions.Compiled | RegexOptions.Singleline);

        public CyResetStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;

            // A failed status check returns its error without queuing the reset or invoking the
            // callback.
            var err = this.CheckTargetStatus(target);
            if (err.IsNotOk)
            {
                return err;
            }

            target.QueueRequest(new CyResetRequest(this.TargetRequestFinished));
            return err;
        }

        private void TargetRequestFinished(byte[] data, CyErr err)
        {
            this.m_result = err.IsOk ? CyGdbRspPacket.OK_PACKET : CyGdbRspPacket.DEFAULT_ERROR_PACKET;
            this.m_cb(this, err);
        }

        #endregion
    }
}
