/*
 * A channel that sends one ISSP packet to an ISSP target.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Transport
{
    public interface ICyIsspChannel : IBrinoVexChannel
    {
        CyErr SendPacket(ICyIsspTarget target, CyIsspPacket packet);
    }
}
