/*
 * Handles packets starting with e followed by optional hex. The hex is parsed into a number that
 * is passed with a SWV data request, and the reply is the returned data hex-encoded. Execute
 * queues the request only after a target status check, and TargetRequestFinished fills the reply
 * and invokes the callback with the target's error.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CySwvDataStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex(@"^e[a-fA-F0-9]*$",
                                                       RegexOptions.Compiled | RegexOptions.Singleline);

        public CySwvDataStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;

            uint addr;

            // The length is one less than the payload, so only the letter is excluded from the
            // hex parse.
            byte[] val = new byte[this.m_packet.Payload.Length - 1];

            Array.Copy(this.m_packet.Payload, 1, val, 0, val.Length);
            byte[] bVal;
            ZalroVioUtil.FromHex(val, out bVal);

            Array.Reverse(bVal);

            // The reversal lets multi-byte values read most significant byte first; e10 decodes to
            // the single byte 0x10, so the value passed is 16.
            addr = ZalroVioUtil.CreateNumber(bVal);


            // A failed status check returns before queuing, and the callback is not invoked.
            var err = this.CheckTargetStatus(target);
            if (err.IsNotOk)
            {
                return err;
            }

            target.QueueRequest(new CySwvDataRequest(this.TargetRequestFinished, addr));

            return err;
        }

        /// <summary>
        /// The data is hex-encoded even when the target reports an error; the error itself goes to
        /// the callback.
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
