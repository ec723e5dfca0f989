/*
 * Handles the GDB z1 to z4 packets, which remove hardware breakpoints and watchpoints. The type
 * digit, address and length are parsed from the payload, and a removal request is queued on the
 * target. The reply is OK or the default error packet, depending on the target's result. No target
 * status check runs before queuing, and Execute returns Ok.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyRemoveHWBkptStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex(@"^z[1-4],[a-fA-F0-9]+,[a-fA-F0-9]+$",
                                                       RegexOptions.Compiled | RegexOptions.Singleline);

        private const byte COMMA = 0x2c;

        public CyRemoveHWBkptStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            this.m_cb = cb;

            // Subtracting ASCII 0 turns the digit after z into its value, so z2 gives type 2.
            var type = (CyHardwareBreakpointType) (this.m_packet.Payload[1] - 0x30);
            // The address starts at index 3, after the z, the type digit and the first comma. The
            // scan for the second comma starts at 4 because at least one address digit comes
            // before it.
            var indx = 4;

            while (this.m_packet.Payload[indx] != COMMA)
            {
                indx++;
            }

            uint addr;
            uint length;

            // The address digits run from index 3 up to the comma, so there are indx - 3 of them;
            // z1,800,2 has its comma at index 6 and three address digits.
            byte[] val = new byte[indx - 3];
            Array.Copy(this.m_packet.Payload, 3, val, 0, val.Length);
            byte[] bVal;
            ZalroVioUtil.FromHex(val, out bVal);

            Array.Reverse(bVal);

            addr = ZalroVioUtil.CreateNumber(bVal);

            // The length digits are everything after the second comma.
            val = new byte[this.m_packet.Payload.Length - indx - 1];
            Array.Copy(this.m_packet.Payload, indx + 1, val, 0, val.Length);
            ZalroVioUtil.FromHex(val, out bVal);

            Array.Reverse(bVal);

            length = ZalroVioUtil.CreateNumber(bVal);
            // A breakpoint's kind 3 (a 32-bit Thumb-2 instruction) is inserted as a halfword one.
            if (type == CyHardwareBreakpointType.Execute && length == 3) length = 2;


            target.QueueRequest(new CyRemoveHWBreakpointRequest(type, addr, length, this.TargetRequestFinished));

            return CyErr.Ok;
        }

        /// <summary>
        /// The target's error picks OK or the error packet and is also passed on to the callback.
        /// </summary>
        private void TargetRequestFinished(byte[] data, CyErr err)
        {
            this.m_result = err.IsOk ? CyGdbRspPacket.OK_PACKET : CyGdbRspPacket.DEFAULT_ERROR_PACKET;
            this.m_cb(this, err);
        }

        #endregion
    }
}
