namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    /// <summary>
    /// Handles "Z&lt;type&gt;,&lt;addr&gt;,&lt;kind or length&gt;" by queuing a hardware breakpoint insert.
    /// </summary>
    class CyInsertHWBkptStubCmd : CyStubCmd
    {
        
        private const byte COMMA = (byte)',';

        public CyInsertHWBkptStubCmd(CyGdbRspPacket packet): base(packet)
        {
        }

        public static readonly Regex RegEx = new Regex(@"^Z[1-4],[a-fA-F0-9]+,[a-fA-F0-9]+$", RegexOptions.Compiled | RegexOptions.Singleline);

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            m_cb = cb;
            // The type is the single ASCII digit after 'Z', limited to 1 to 4 by RegEx;
            // subtracting 0x30 turns the digit into its number.
            CyHardwareBreakpointType type = (CyHardwareBreakpointType)(m_packet.Payload[1] - 0x30);
            // The first address starts at index 3. The search for the second comma starts at 4
            // because the address has at least one digit.
            int i = 4;
            // look for comma
            for (; m_packet.Payload[i] != COMMA; i++)
            {
                ;
            }
            byte[] hwAddr;
            byte[] addrStr = new byte[i - 3];
            Array.Copy(m_packet.Payload, 3, addrStr, 0, addrStr.Length);
            ZalroVioUtil.FromHex(addrStr, out hwAddr);
            Array.Reverse(hwAddr);
            // The address bytes were reversed so CreateNumber receives them in the order it builds
            // from.
            uint hw_addr = ZalroVioUtil.CreateNumber(hwAddr);

            addrStr = new byte[m_packet.Payload.Length - i -1];
            Array.Copy(m_packet.Payload, i + 1, addrStr, 0, addrStr.Length);
            ZalroVioUtil.FromHex(addrStr, out hwAddr);
            Array.Reverse(hwAddr);
            uint backend_addr = ZalroVioUtil.CreateNumber(hwAddr);
            // For a breakpoint (Z1) gdb sends the kind, for a watchpoint the length. ARM's kinds: 2 a
            // 16-bit Thumb, 3 a 32-bit Thumb-2 (on a halfword, trapped at its first halfword), 4 an
            // ARM instruction.
            if (type == CyHardwareBreakpointType.Execute && backend_addr == 3) backend_addr = 2;

            target.QueueRequest(new CyInsertHWBreakpointRequest(type, hw_addr, backend_addr, TargetRequestFinished));
            return CyErr.Ok;
        }

        void TargetRequestFinished(byte[] data, CyErr err)
        {
            m_result = err.IsOk ? CyGdbRspPacket.OK_PACKET : CyGdbRspPacket.DEFAULT_ERROR_PACKET;
            m_cb(this, err);
        }
    }
}
