/*
 * Handles packets starting with X, which the regex restricts to a hex address, a hex length, and
 * hex byte pairs after a colon. The address and data are decoded, and a memory write is queued
 * after a target status check. The callback later receives the target's result, with OK as the
 * reply.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyWriteMemoryBinaryStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex(@"^X[a-fA-F0-9]+,[a-fA-F0-9]+:([a-fA-F0-9]{2,2})+$",
            RegexOptions.Compiled | RegexOptions.Singleline);

        public CyWriteMemoryBinaryStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;

            uint addr;
            byte[] data;

            // The comma (44) and colon (58) positions split the payload. The colon search starts
            // at 4, the earliest place it can appear after X, one digit, the comma and one digit.
            var commaIndx = FindIndex(this.m_packet.Payload, 2, this.m_packet.Payload.Length, 44);
            var colonIndx = FindIndex(this.m_packet.Payload, 4, this.m_packet.Payload.Length, 58);

            // The address digits lie between index 1 and the comma.
            var val = new byte[commaIndx - 1];
            Array.Copy(this.m_packet.Payload, 1, val, 0, val.Length);
            byte[] bVal;
            ZalroVioUtil.FromHex(val, out bVal);

            Array.Reverse(bVal);

            addr = ZalroVioUtil.CreateNumber(bVal);

            val = new byte[colonIndx - commaIndx - 1];
            Array.Copy(this.m_packet.Payload, commaIndx + 1, val, 0, val.Length);
            ZalroVioUtil.FromHex(val, out bVal);

            Array.Reverse(bVal);

            // length
            ZalroVioUtil.CreateNumber(bVal);

            // The data is everything after the colon, decoded from hex with no reversal, so the
            // bytes are written in the order given; X100,2:abcd writes 0xab then 0xcd starting at
            // address 0x100.
            val = new byte[this.m_packet.Payload.Length - colonIndx - 1];
            Array.Copy(this.m_packet.Payload, colonIndx + 1, val, 0, val.Length);
            ZalroVioUtil.FromHex(val, out data);

            // A failed status check returns before queuing, and the callback is not invoked.
            var err = this.CheckTargetStatus(target);
            if (err.IsNotOk)
            {
                return err;
            }

            target.QueueRequest(new CyWriteMemoryRequest(addr, data, this.TargetRequestFinished));

            return err;
        }

        private void TargetRequestFinished(byte[] data, CyErr err)
        {
            this.m_result = CyGdbRspPacket.OK_PACKET;
            this.m_cb(this, err);
        }

        #endregion
    }
}
