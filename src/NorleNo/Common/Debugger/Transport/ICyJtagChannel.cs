using NorleNo.Common.Base;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.Transport
{
    /// <summary>
    /// A chain of JTAG devices. Target order in JtagChain follows physical order, so reordering it
    /// changes which device receives a packet.
    /// </summary>
    public interface ICyJtagChannel : IBrinoVexChannel
    {
        /// <summary>
        /// Returns a  collection of targets that represents the connections on this channel
        /// 
        /// For example, suppose if you have two PRIVONO 3 chips in series you would have something like:
        /// a = PRIVONO3_1, b = PRIVONO3_2 and setting this to to a,b would be one set. Order does matter, getting back a list
        /// containing (b,a) where b is closer to the hardware physically than a
        /// </summary>
        IEnumerable<ICyJtagTarget> JtagChain { get; }

        /// <summary>
        /// Sends a series of jtag packets to the device specified in target
        /// </summary>
        /// <remarks>
        /// If multiple targets are installed the chain will be shifted so that all of the following packets will be sent
        /// to the specified part
        /// </remarks>
        /// <param name="target">The target to send the first packet to</param>
        /// <param name="packets">The packets to send to the target</param>
        CyErr SendPacket(ICyJtagTarget target, IEnumerable<CyJtagPacket> packets);
    }
}
