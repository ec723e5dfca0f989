/*
 * Handles the GDB p packet. The register number after the p is parsed as hex and a single-register
 * read is queued. Once the target finishes, the reply is the register's bytes hex-encoded.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System.Text;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyReadRegisterStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex(@"^p[a-fA-F0-9]+$",
                                                       RegexOptions.Compiled | RegexOptions.Singleline);

        public CyReadRegisterStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;

            // Everything after the leading p is the register number text; p1a gives register 26.
            var val = Encoding.ASCII.GetString(this.m_packet.Payload, 1, this.m_packet.Payload.Length - 1);
            int reg;
            ZalroVioUtil.ParseHexString(val, out reg);

            // The number is parsed before the status check, but if the check fails nothing is
            // queued and the callback is not invoked.
            var err = this.CheckTargetStatus(target);
            if (err.IsNotOk)
            {
                return err;
            }

            target.QueueRequest(new CyReadRegisterRequest((uint) reg, this.TargetRequestFinished));
            return err;
        }

        /// <summary>
        /// Hex-encodes whatever bytes the target returned and passes the target's error to the
        /// callback unchanged.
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
