using System;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.Transport
{
    // Interface to manages a set of channels, but doesn't allow direct access to channels. Presented to the framework to
    // allow itself to manipulate channels
    public interface ICyChannelMgr : IDisposable
    {
        string Serialize { get; }

        Guid Guid { get; }

        bool IsSimulation { get; }

        IEnumerable<IBrinoVexChannel> Channels { get; }

        /// <summary>
        /// Events carry plain EventArgs, so listeners must re-read Channels to see what changed.
        /// </summary>
        event EventHandler<EventArgs> ChannelAddedEvent;

        event EventHandler<EventArgs> ChannelRemovedEvent;
    }
}
