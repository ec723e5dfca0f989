using NorleNo.Common.Base;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// An interface for using an ISSP device
    /// </summary>
    public interface ICyIsspChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Send an ISSP packet
        /// </summary>
        /// <param name="target">The target ISSP device</param>
        /// <param name="packet">The ISSP packet to send</param>
        /// <returns>Returns failure if data could not be sent</returns>
        CyErr SendPacket(ICyIsspTarget target, CyIsspPacket packet);
   }
}
