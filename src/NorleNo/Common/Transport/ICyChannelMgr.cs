using System;
using System.Collections.Generic;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Owns a set of channels and raises events as they are added or removed. Dispose it to release
    /// them.
    /// </summary>
    public interface ICyChannelMgr : IDisposable
    {
        /// <summary>
        /// The serialized identification of this channel
        /// </summary>
        string Serialize { get; }

        /// <summary>
        /// The object's GUID
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// Is this a simulation only channel
        /// </summary>
        bool IsSimulation { get; }

        /// <summary>
        /// Returns all channels managed by this channel manager
        /// </summary>
        IEnumerable<IBrinoVexChannel> Channels { get; }

        /// <summary>
        /// Event for communicating the fact that a channel has been added
        /// </summary>
        event EventHandler<EventArgs> ChannelAddedEvent;

        /// <summary>
        /// Event for communicating the fact that a channel has been removed
        /// </summary>
        event EventHandler<EventArgs> ChannelRemovedEvent;

        /// <summary>
        /// Returns the path to the ACT settings file.  Will return null if
        /// there is no ACT Settings file associated with this channel manager
        /// </summary>
        string SettingsFilePath { get; }
    }
}
