/*
 * Adapts an SPI channel to the generic read/write handler interface, using a CySpiBus target
 * created once in the constructor, so m_target is never null. Writes send the caller's bytes and
 * then pause 10 ms. Reads first poll a one-byte status until the device returns 1, then fetch the
 * remaining bytes in a second transfer, with the status byte placed at result[0].
 */
using NorleNo.Common.Base;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.DataTransfer
{
    public class CySpiTransportHandler : IBrinoVexHandler
    {
        #region Members
        private const int MAX_TRANSFER_DATA = 32;
        private ICySpiChannel m_channel;
        private BrinoVexOptions m_options;
        private ICySpiTarget m_target;
        private ICySpiSettings m_settings;
        #endregion

        #region constructor
        public CySpiTransportHandler(ICySpiChannel channel, BrinoVexOptions options, ICySpiSettings settings)
        {
            m_target = new CySpiBus(channel);
            m_channel = channel;
            m_options = options;
            m_settings = settings;
        }
        #endregion

        #region IBrinoVexHandler Members

        public BrinoVexOptions Options
        {
            get
            {
                return m_options;
            }
        }

        public int MaxTransferSize
        {
            get
            {
                return MAX_TRANSFER_DATA;
            }
        }

        public int MemoryOffsetSize
        {
            get
            {
                return 0;
            }
        }

        public ICySpiChannel Channel
        {
            get 
            { 
                return m_channel; 
            }
        }

        public CyErr SetParameter(string protocol, string setting, string value)
        {
            CyErr err;
            // Every setting is forwarded unchanged, and Ok is returned whenever the channel is
            // configurable, without looking at the name or value.
            var config = m_channel as ICyConfigurableChannel;
            if (config != null)
            {
                config.SetParameter(protocol, setting, value);
                err = CyErr.Ok;
            }
            else
            {
                err = new CyErr(@"Channel is not configurable");
            }
            return err;
        }

        public virtual CyErr ApplyProperties()
        {
            return m_channel.ApplySpiSettings(m_settings);
        }

        public CyErr ChannelConnect()
        {
            CyErr err = CyErr.Ok;
            // Acquire comes before ApplyProperties here, the opposite order from the serial and
            // BLE handlers. If applying fails, that error is returned with the target still
            // acquired.
            err = m_channel.Acquire((ICyUsableTarget)m_target);                
            if (err.IsOk)
            {
                err = ApplyProperties();
            }
            return err;
        }

        public CyErr ChannelDisconnect()
        {
            return m_channel.Unacquire((ICyUsableTarget)m_target);
        }

        public CyErr ReadData(int addr, int size, ref byte[] result)
        {
            CyErr err = CyErr.Ok;
            uint tries = 0;
            bool ready = false;
            var packet = new CySpiPacket(1);
            //wait for ready or timeout after 300 ms
            for (; !ready && tries < 30; tries++)
            {
                err = m_channel.SendPacket(packet, m_target);
                // Polling stops as soon as a poll succeeds and its first DataOut byte is 1. There
                // are up to 30 polls, with a 10 ms pause after each one that is not ready.
                ready = err.IsOk && packet.DataOut[0] == 1;
                if (!ready)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
            // result must have at least one element even on timeout, and addr is ignored
            // throughout.
            result[0] = packet.DataOut[0];
            // On timeout only the status byte is returned, with the error from the last poll, or
            // an error of its own when every poll succeeded.
            if(ready && size > 1)
            {
                //get the rest of data
                packet = new CySpiPacket(size - 1);
                // For size 5, the status byte is already in result[0] and this transfer fills
                // result[1] to result[4]. The copy runs whatever error this send returns.
                err = m_channel.SendPacket(packet, m_target);
                System.Array.Copy(packet.DataOut, 0, result, 1, packet.DataOut.Length);
            }
            else if(!ready && err.IsOk)
            {
                err = new CyErr("The device did not report ready.");
            }
            return err;
        }

        public CyErr WriteData(int addr, byte[] data)
        {
            var packet = new CySpiPacket(data.Length);
            System.Array.Copy(data, packet.DataIn, data.Length);
            CyErr err= m_channel.SendPacket(packet, m_target);
            // The 10 ms pause follows every write, whether or not SendPacket succeeded.
            System.Threading.Thread.Sleep(10);
            return err;
        }

        public string SummaryInfo
        {
            get
            {
                return string.Empty;
            }
        }
        #endregion
    }
}
