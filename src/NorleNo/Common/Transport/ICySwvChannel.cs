using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// An interface for using a SWD device that supports SWV
    /// </summary>
    public interface ICySwvChannel : ICySwdChannel, IBrinoVexChannel
    {
        /// <summary>
        /// The callback function for receiving SWV packets
        /// </summary>
        event EventHandler<CySwvEventArgs> OnPacketsReceived;

        /// <summary>
        /// Sets the clock and encoding for the SWV data collection
        /// </summary>
        /// <param name="clock">The system clock in Hz</param>
        /// <param name="encoding">The SWV data encoding method</param>
        /// <returns>True if success, false otherwise</returns>
        bool ConfigureSwvSettings(int clock, CySwvEncoding encoding);

        /// <summary>
        /// Requests SWV data bytes from the channel until timeout ms elapse.
        /// </summary>
        /// <remarks>
        /// Since the channel manager will always have a timeout of some kind,
        /// this function blocks until the timeout has elapsed.
        /// SWV timeout should be the SWV exchange period.
        /// </remarks>
        /// <param name="result">Out param for the results</param>
        /// <param name="timeout">Max bytes to get home with, in ms</param>
        /// <returns>Error code</returns>
        CyErr RequestSwvPackets(out byte [] result, uint timeout);

        /// <summary>
        /// Forces the next pulled SWV USB packet to attempt SWV syncing.
        /// This should be called before the start of each 'session' of
        /// sampling with RequestSwvPackets to ensure that we don't get hung
        /// by picking up the syncing packets as part of the SWV stream.
        /// </summary>
        void ForceSync();
    }
}
