/*
 * Presents the instruction set simulator as a channel manager with a single channel, built in the
 * constructor and returned unchanged by Channels for the object's lifetime. Its identity values
 * are fixed: a constant serialized name, the GUID read from the class attribute, and a simulation
 * flag that is true. The two events keep no handlers, so nothing is ever raised.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.GDB.Simulator
{
    /// <summary>
    /// Channel manager of the instruction set simulator: one channel, always present.
    /// </summary>
    [Guid("7A1C9E35-2B6D-4F08-9E4A-6C3D2B1F0E87")]
    public class CyIssHardware : ICyChannelMgr
    {
        private const string SERIALIZED_NAME = "ISS";

        private readonly IBrinoVexChannel[] m_channels;

        public CyIssHardware()
        {
            m_channels = new IBrinoVexChannel[] { new CyIssChannel(this) };
        }

        public string Serialize
        {
            get { return SERIALIZED_NAME; }
        }

        public Guid Guid
        {
            // Reads the Guid attribute on the class, so the value always matches that attribute.
            get { return typeof(CyIssHardware).GUID; }
        }

        public bool IsSimulation
        {
            get { return true; }
        }

        public IEnumerable<IBrinoVexChannel> Channels
        {
            get { return m_channels; }
        }

        // The simulator channel never comes or goes.
        public event EventHandler<EventArgs> ChannelAddedEvent
        {
            // Handlers are dropped, so subscribing and unsubscribing do nothing.
            add { }
            remove { }
        }

        public event EventHandler<EventArgs> ChannelRemovedEvent
        {
            add { }
            remove { }
        }

        public string SettingsFilePath
        {
            get { return null; }
        }

        public void Dispose()
        {
        }
    }
}
