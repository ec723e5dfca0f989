/*
 * Wraps a transport channel and its handler so that each tuner call either fails through NoHandler
 * when the subclass passed no handler, or goes to the handler with its CyErr turned into an
 * integer by Result. Subclasses supply the channel, handler and status delegate through the
 * constructor. CommSettings is static, so one value is shared by every channel. SetParameter and
 * ApplyProperties return the CyErr itself, so the caller can pass its message on.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.Settings;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.Extensions.Tuner;

namespace NorleNo.Gde.Tuner
{
    /// <summary>
    /// The transport channel a tuner talks through (SPI, I2C), with the handler that reads and
    /// writes the target's memory. Results follow the tuner API: 0 for success, -1 for failure
    /// (the reason is reported through the status delegate).
    /// </summary>
    internal abstract class CyTunerCommChannel
    {
        /// <summary>The settings the next channel's handler is made with (the tuner's comm, set as it selects a port).</summary>
        internal static IBrinoVexSettings CommSettings { get; set; }

        private readonly IBrinoVexChannel m_channel;
        /// <summary>
        /// May be null. Every member checks it first and falls back to 0, an empty string,
        /// NoHandler or an error.
        /// </summary>
        private readonly IBrinoVexHandler m_handler;
        private readonly CyTunerStatusChangedDelegate m_statusChanged;

        protected CyTunerCommChannel(IBrinoVexChannel channel, IBrinoVexHandler handler, CyTunerStatusChangedDelegate statusChanged)
        {
            m_channel = channel;
            m_handler = handler;
            m_statusChanged = statusChanged;
        }

        public string Name
        {
            get { return m_channel.Name; }
        }

        public IBrinoVexHandler Handler
        {
            get { return m_handler; }
        }

        public int MaxTransferSize
        {
            get { return m_handler == null ? 0 : m_handler.MaxTransferSize; }
        }

        public int AddressSizeBytes
        {
            get { return m_handler == null ? 0 : m_handler.MemoryOffsetSize; }
        }

        public string SummaryInfo
        {
            get { return m_handler == null ? string.Empty : m_handler.SummaryInfo; }
        }

        private int Result(CyErr err)
        {
            if (err.IsOk) return 0;
            // The delegate is optional; without one a failure still gives -1, but its message goes
            // nowhere.
            if (m_statusChanged != null) m_statusChanged(err.Message);
            return -1;
        }

        private int NoHandler()
        {
            return Result(new CyErr("The port '{0}' cannot be used by a tuner.", m_channel.Name));
        }

        public int Connect()
        {
            return m_handler == null ? NoHandler() : Result(m_handler.ChannelConnect());
        }

        public int Disconnect()
        {
            return m_handler == null ? NoHandler() : Result(m_handler.ChannelDisconnect());
        }

        public int ReadData(int addr, ref byte[] data, int size)
        {
            return m_handler == null ? NoHandler() : Result(m_handler.ReadData(addr, size, ref data));
        }

        public int WriteData(int addr, byte[] data, int size)
        {
            if (m_handler == null) return NoHandler();
            byte[] toWrite = data;
            // Only a smaller size trims the buffer. With 10 bytes of data and size 4, the first 4
            // bytes are copied and written. A size at or above the length, or null data, passes
            // data on unchanged.
            if (data != null && size < data.Length)
            {
                toWrite = new byte[size];
                System.Array.Copy(data, toWrite, size);
            }
            return Result(m_handler.WriteData(addr, toWrite));
        }

        public CyErr SetParameter(string protocol, string setting, string value)
        {
            // Gives back the error rather than -1, so a caller such as ConfigureCommunications can
            // report its message.
            return m_handler == null ? new CyErr("No transport handler.") : m_handler.SetParameter(protocol, setting, value);
        }

        public CyErr ApplyProperties()
        {
            return m_handler == null ? new CyErr("No transport handler.") : m_handler.ApplyProperties();
        }
    }
}
