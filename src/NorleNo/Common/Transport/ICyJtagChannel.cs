using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// An interface for using a JTAG device
    /// </summary>
    public interface ICyJtagChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Provides an ordered list of the available JTAG target devices
        /// </summary>
        IEnumerable<ICyJtagTarget> JtagChain { get; }

        /// <summary>
        /// Send a JTAG packets
        /// </summary>
        /// <remarks>The packets will be sent as quickly as possible.  Note that
        /// the transport DLLs are not thread safe, so this method should
        /// not be called simultaneously by multiple threads.</remarks>
        /// <param name="target">The desired JTAG target</param>
        /// <param name="packets">The data packets to be sent</param>
        /// <returns>Returns failure if data could not be sent</returns>
        CyErr SendPacket(ICyJtagTarget target, IEnumerable<CyJtagPacket> packets);

        /// <summary>
        /// Place a particular target device in bypass mode, very useful when working with
        /// a bank of targets in debug mode.
        /// </summary>
        /// <param name="targetId">The (1-indexed) ID of the targetId to bypass</param>
        /// <returns>CyErr indicating the success or failure</returns>
        CyErr SwitchTo(byte targetId);

        /// <summary>
        /// Sets the JTAG parameters.
        /// </summary>
        /// <param name="targetId">The target id to set the parameters for</param>
        /// <returns>CyErr indicating the success or failure</returns>
        CyErr SetJtagParameters(byte targetId);
    }
}
