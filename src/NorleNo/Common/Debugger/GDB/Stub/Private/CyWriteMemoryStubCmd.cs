/*
 * Handles the GDB M packet, which writes memory. The hex address and the hex data after the colon
 * are decoded, and a write of the decoded bytes is queued after a target status check. The reply
 * is OK or the default error packet depending on the target's result. The write size is the number
 * of decoded data bytes.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyWriteMemoryStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex(@"^M[a-fA-F0-9]+,[a-fA-F0-9]+:([a-fA-F0-9]{2,2})+$",
                                                       RegexOptions.Compiled | RegexOptions.Singleline);

        public CyWriteMemoryStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;

            uint addr;
            byte[] data;

            // The comma (44) and colon (58) positions split the payload, as in the binary write
            // command.
            var commaIndx = FindIndex(this.m_packet.Payload, 2, this.m_packet.Payload.Length, 44);
            var colonIndx = FindIndex(this.m_packet.Payload, 4, this.m_packet.Payload.Length, 58);

            var val = new byte[commaIndx - 1];
            Array.Copy(this.m_packet.Payload, 1, val, 0, val.Length);
            byte[] bVal;
            ZalroVioUtil.FromHex(val, out bVal);

            Array.Reverse(bVal);

            // For example, M20000000,4:01020304 gives address 0x20000000 and four data bytes.
            addr = ZalroVioUtil.CreateNumber(bVal);

            val = new byte[colonIndx - commaIndx - 1];
            Array.Copy(this.m_packet.Payload, commaIndx + 1, val, 0, val.Length);
            Array.Reverse(bVal);
            ZalroVioUtil.FromHex(val, out bVal);

            // The data digits run from just after the colon to the end of the payload.
            val = new byte[this.m_packet.Payload.Length - colonIndx - 1];
            Array.Copy(this.m_packet.Payload, colonIndx + 1, val, 0, val.Length);
            ZalroVioUtil.FromHex(val, out bVal);
            data = bVal;

            // If the status check fails, its error is returned, nothing is queued and the callback
            // is not invoked.
            var err = this.CheckTargetStatus(target);
            if (err.IsNotOk)
            {
                return err;
            }

            target.QueueRequest(new CyWriteMemoryRequest(addr, data, this.TargetRequestFinished));

            return err;
        }

        /// <summary>
        /// The target's error picks the reply and is passed on to the callback.
        /// </summary>
        private void TargetRequestFinished(byte[] data, CyErr err)
        {
            this.m_result = err.IsOk ? CyGdbRspPacket.OK_PACKET : CyGdbRspPacket.DEFAULT_ERROR_PACKET;
            this.m_cb(this, err);
        }

        #endregion
    }
}
