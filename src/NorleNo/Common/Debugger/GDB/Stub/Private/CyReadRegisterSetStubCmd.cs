/*
 * Handles the GDB g packet by queuing a read of all registers. When the read finishes, the reply
 * holds the returned bytes as hex, in the order the target supplies them.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyReadRegisterSetStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex(@"^g$",
                                                       RegexOptions.Compiled | RegexOptions.Singleline);

        public CyReadRegisterSetStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;

            // If the status check fails, the error is returned, nothing is queued and the callback
            // is not invoked.
            var err = this.CheckTargetStatus(target);
            if (err.IsNotOk)
            {
                return err;
            }

            target.QueueRequest(new CyReadAllRegistersRequest(this.TargetRequestFinished));

            return err;
        }

        /// <summary>
        /// The callback receives the target's error as it is, and the hex reply is stored even on
        /// failure.
        /// </summary>
        private void TargetRequestFinished(byte[] data, CyErr err)
        {
            byte[] raw;
            ZalroVioUtil.ToHex(data, out raw);
            this.m_result = CyGdbRspPacket.CreateNewPacket(raw);
            this.m_cb(this, err);
        }

        #endregion
    }
}
