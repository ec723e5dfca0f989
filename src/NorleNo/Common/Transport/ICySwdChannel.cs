using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// An interface for using a SWD device
    /// </summary>
    public interface ICySwdChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Send a SWD packet
        /// </summary>
        /// <param name="target">The target SWD device</param>
        /// <param name="packets">Collection of the SWD packets to send</param>
        /// <returns>Returns failure if data could not be sent</returns>
        CyErr SendPacket(ICySwdTarget target, IEnumerable<CySwdPacket> packets);

        /// <summary>
        /// Sends a SWD packet
        /// </summary>
        /// <param name="target">The target SWD device</param>
        /// <param name="packets">Collection of the SWD packets to send</param>
        /// <param name="maxRetry">The maximum number of times to retry SWD communication</param>
        /// <returns>Returns failure if data could not be sent</returns>
        CyErr SendPacket(ICySwdTarget target, IEnumerable<CySwdPacket> packets, int maxRetry);

        /// <summary>
        /// Sends a swj sequencing packet
        /// </summary>
        /// <returns>Returns failure if data couldn't be sent</returns>
        CyErr SendSwjSequence();

        /// <summary>
        /// Determines whether or not sending a packet requires a CMSIS DAP workaround.
        /// The workaround included:
        /// * The TransferBlock function must be used.  We shouldn't use
        /// TransferRawCommand because it does not return straight away but instead attempts
        /// to receive a packet.
        /// * Packets should be sent as many times as necessary until a valid packet is returned
        ///
        /// The second workaround is needed because putting a SWD device into program mode has
        /// the side effect of resetting the SWD interface.  When this happens the CMSIS-DAP device
        /// is still expecting to receive a response to the previous packet.  After receiving
        /// the invalid response it is placed into a state of understanding what type of packet
        /// it is receiving next.
        /// </summary>
        bool RequiresCmsisDapWorkaround { get; }
    }
}
