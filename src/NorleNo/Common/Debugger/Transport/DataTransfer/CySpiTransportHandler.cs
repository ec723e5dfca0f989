using NorleNo.Common.Base;
using System;
using NorleNo.Common.Debugger.Transport.Settings;
using NorleNo.Common.Debugger.Transport.GUI;

namespace NorleNo.Common.Debugger.Transport.DataTransfer
{
    /// <summary>
    /// Moves debugger data over SPI. The addr argument is never sent, and no header goes out; only
    /// payload bytes travel.
    /// </summary>
    public class CySpiTransportHandler : IBrinoVexHandler
    {
        public CySpiTransportHandler(ICySpiChannel channel,
            BrinoVexOptions options, ICySpiSettings settings)
        {
            // The bus wraps the same channel and is the target passed to Acquire, Unacquire and
            // every SendPacket.
            m_target = new CySpiBus(channel);
            m_channel = channel;
            m_options = options;
            m_settings = settings;
        }

        public BrinoVexOptions Options
        {
            get { return m_options; }
        }

        public int MaxTransferSize
        {
            get { return MAX_TRANSFER_DATA; }
        }

        public int MemoryOffsetSize
        {
            // Zero because no address or offset bytes are sent in this mode.
            get { return 0; }
        }

        public virtual CyErr ApplyProperties()
        {
            // Apply the properties that only require an open connection
            return m_channel.ApplySpiSettings(m_settings);
        }

        /// <summary>
        /// Settings are applied only after Acquire succeeds; an Acquire error is returned unchanged
        /// and nothing else is tried.
        /// </summary>
        public CyErr ChannelConnect()
        {
            CyErr err = CyErr.Ok;

            // Try to acquire this channel, if that fails then don't do anything
            err = m_channel.Acquire((ICyUsableTarget)m_target);
            if(err.IsOk)
            {
                // Apply properties to channel
                err = ApplyProperties();
            }

            return err;
        }

        public CyErr ChannelDisconnect()
        {
            return m_channel.Unacquire((ICyUsableTarget)m_target);
        }

        /// <summary>
        /// data must be non-null and at least max(size, 1) long. It is filled from index 0: the
        /// ready byte first, then size - 1 payload bytes.
        /// </summary>
        public CyErr ReadData(int addr, int size, ref Byte[] data)
        {
            CyErr err = CyErr.Ok;
            uint count = 0;
            bool ready = false;
            CySpiPacket rdyPacket = new CySpiPacket((int)1);

            // Ready when the first byte has a value of 1
            while(!ready && count++ < 30)
            {
                err = m_channel.SendPacket(rdyPacket, m_target);
                ready = err.IsOk && (rdyPacket.DataOut[0] == 1);

                if(!ready)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
        
            // Written whether or not the device became ready, so data[0] always holds the last
            // polled byte.
            data[0] = rdyPacket.DataOut[0];

            // If ready to get a packet and if packet is greater than 1, start getting the rest of the packet
            if(ready && size > 1)
            {
                // We aren't currently using the address or the header so we don't need to send them over in this mode
                CySpiPacket packet = new CySpiPacket((int)size - 1);
                err = m_channel.SendPacket(packet, m_target);

                // Copy the received data from the packet into the supplied data array
                if(err.IsOk)
                {
                    Array.Copy(packet.DataOut, 0, data, 1, packet.DataOut.Length);
                }
            }
            else if(!ready && err.IsOk)
            {
                err = new CyErr("The device did not report ready.");
            }

            return err;
        }

        /// <summary>
        /// Sends the whole array as one packet without polling for ready first; addr is ignored.
        /// </summary>
        public CyErr WriteData(int addr, byte[] data)
        {
            CyErr err = CyErr.Ok;

            // We aren't currently using the address or the header so we don't need to send them over in this mode
            CySpiPacket packet = new CySpiPacket((int)data.Length);
            Array.Copy(data, packet.DataIn, (int)data.Length);
            err = m_channel.SendPacket(packet, m_target);
            
            return err;
        }

        #region Private
        private ICySpiTarget m_target;
        private ICySpiChannel m_channel;
        private BrinoVexOptions m_options;
        private ICySpiSettings m_settings;

        /// <summary>
        /// Reported through MaxTransferSize only; this class does not check sizes against it.
        /// </summary>
        private const int MAX_TRANSFER_DATA = 160;
        #endregion
    }
}
