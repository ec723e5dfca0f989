/*
 * Handles a remote-protocol register write whose payload is 'P', hex register digits, '=', then
 * hex value bytes. Execute splits the payload at the separator, decodes both halves and checks the
 * target status. It then queues a write request on the target. When the target finishes,
 * TargetRequestFinished picks the OK or error reply and calls back with the stored callback.
 */
using System.Text.RegularExpressions;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    internal class CyWriteRegisterStubCmd : CyStubCmd
    {
        public static readonly Regex RegEx = new Regex("^P[a-fA-F0-9]+=([a-fA-F0-9]{2,2})+$", RegexOptions.Compiled | RegexOptions.Singleline);

        public CyWriteRegisterStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {

        }

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CyStubCmd.CommandFinished cb)
        {
            m_cb = cb;
            CyErr err;
            uint addr;
            byte[] data, bytes;

            // idx is the separator position. The search starts at 2 because the regex needs 'P'
            // plus at least one hex digit before '='.
            int idx = FindIndex(m_packet.Payload, 2, m_packet.Payload.Length, 0x3d);
            // The register digits sit between 'P' at 0 and idx, so there are idx - 1 chars. For
            // example, "P1f=..." gives idx 3 and the two chars "1f".
            data = new byte[(idx - 1)];
            System.Array.Copy(m_packet.Payload, 1, data, 0, data.Length);
            ZalroVioUtil.FromHex(data, out bytes);
            System.Array.Reverse(bytes);
            addr = ZalroVioUtil.CreateNumber(bytes);

            // The value is everything after '='. For example, "P1f=78563412" gives 12 - 3 - 1 = 8
            // chars. Unlike the register number, these bytes are not reversed.
            data = new byte[(m_packet.Payload.Length - idx - 1)];
            System.Array.Copy(m_packet.Payload, idx + 1, data, 0, data.Length);
            ZalroVioUtil.FromHex(data, out bytes);

            // Parsing comes first. A failed status returns its error without queueing, so the
            // callback is not invoked for that call.
            err = CheckTargetStatus(target);
            if (err.IsNotOk)
            {
                return err;
            }

            target.QueueRequest(new CyWriteRegisterRequest(addr, bytes, TargetRequestFinished));

            return err;
        }

        private void TargetRequestFinished(byte[] data, CyErr err)
        {
            m_result = err.IsOk ? CyGdbRspPacket.OK_PACKET : CyGdbRspPacket.DEFAULT_ERROR_PACKET;

            m_cb(this, err);
        }

    }
}
