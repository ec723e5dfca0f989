/*
 * Handles the GDB m packet, which reads memory. The hex address and length are parsed from the
 * payload, a memory read is queued on the target, and the reply is built asynchronously in
 * TargetRequestFinished. Execute returns before the data exists unless the target status check
 * fails first.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyReadMemoryStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex(@"^m[a-fA-F0-9]+,[a-fA-F0-9]+$",
                                                       RegexOptions.Compiled | RegexOptions.Singleline);

        public CyReadMemoryStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;

            uint addr;
            uint length;

            // The search for the comma (ASCII 44) starts at index 2, because the m and at least
            // one hex digit come first; the address digits lie between index 1 and the comma.
            var commaIndx = FindIndex(this.m_packet.Payload, 2, this.m_packet.Payload.Length, 44);
            byte[] val = new byte[commaIndx - 1];
            Array.Copy(this.m_packet.Payload, 1, val, 0, val.Length);
            byte[] bVal;
            ZalroVioUtil.FromHex(val, out bVal);

            // Hex text gives the most significant byte first, so the bytes are reversed before
            // CreateNumber forms the value. For example, m20000000,4 gives address 0x20000000 and
            // length 4.
            Array.Reverse(bVal);

            addr = ZalroVioUtil.CreateNumber(bVal);

            val = new byte[this.m_packet.Payload.Length - commaIndx - 1];
            Array.Copy(this.m_packet.Payload, commaIndx + 1, val, 0, val.Length);
            ZalroVioUtil.FromHex(val, out bVal);

            Array.Reverse(bVal);

            length = ZalroVioUtil.CreateNumber(bVal);


            // The status check runs after parsing; if it fails, the error is returned and the
            // callback is never invoked.
            var err = this.CheckTargetStatus(target);
            if (err.IsNotOk) 
            {
                return err;
            }

            target.QueueRequest(new CyReadMemoryRequest(addr, length, this.TargetRequestFinished));

            return err;
        }

        /// <summary>
        /// The target's data is hex-encoded into the reply, and the target's error goes to the
        /// callback unchanged. The reply is built whether or not the read succeeded.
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
