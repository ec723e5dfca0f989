/*
 * A channel that sends a sequence of SWD packets to one target.
 */
using NorleNo.Common.Base;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.Transport
{
    public interface ICySwdChannel : IBrinoVexChannel
    {
        CyErr SendPacket(ICySwdTarget target, IEnumerable<CySwdPacket> packets);
    }
}
