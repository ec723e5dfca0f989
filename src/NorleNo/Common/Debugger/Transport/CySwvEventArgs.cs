/*
 * Event data for ICySwvChannel.OnPacketsReceived, pairing the target with the packets received
 * from it; both fields are set once in the constructor.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.Transport
{
    public class CySwvEventArgs : EventArgs
    {
        public CySwvEventArgs(ICySwvTarget target, IEnumerable<CySwvPacket> packets)
        {
            Target = target;
            Packets = packets;
        }

        public readonly ICySwvTarget Target;
        public readonly IEnumerable<CySwvPacket> Packets;
    }
}
