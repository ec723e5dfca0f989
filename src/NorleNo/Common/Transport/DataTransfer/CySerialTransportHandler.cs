/*
 * Adapts a serial channel to the generic read/write handler interface. SetParameter parses every
 * value as an integer and stores it in CySerialOptions. ChannelConnect takes the channel's first
 * target, applies the serial settings and acquires the target. ReadData and WriteData each
 * exchange one CySerialPacket with the channel and ignore the address argument.
 */
using System.IO.Ports;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.DataTransfer
{
    public class CySerialTransportHandler : IBrinoVexHandler
    {
        #region Members
        private const int MAX_TRANSFER_DATA = 32;
        private ICySerialChannel m_channel;
        private BrinoVexOptions m_options;
        private ICySerialTarget m_target;
        private ICySerialSettings m_settings;
        #endregion

        #region constructor
        public CySerialTransportHandler(ICySerialChannel channel, ICySerialSettings settings, CySerialOptions options)
        {
            m_channel = channel;
            m_options = options;
            m_settings = settings;
        }

        /// <summary>
        /// Builds the CySerialOptions from the settings and the given error object. As a result,
        /// m_options is a CySerialOptions unless a caller passes null to the other constructor.
        /// </summary>
        public CySerialTransportHandler(ICySerialChannel channel, ICySerialSettings settings, CyErr err) : this(channel, settings,
            new CySerialOptions(settings, err))
        {
            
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

        public CyErr SetParameter(string protocol, string setting, string value)
        {
            CyErr err;
            int num;
            // The value is parsed before the setting name is checked, so an unknown setting with a
            // non-numeric value reports the parse error. A missing CySerialOptions replaces either
            // outcome with its own error.
            if (CyBasic.ParseIntegerStrict(value, out num))
            {
                err = CyErr.Ok;
            }
            else
            {
                err = new CyErr("Failed to parse to int");
            }
            var serialOpt = m_options as CySerialOptions;
            if (serialOpt == null)
            {
                err = new CyErr(@"No Serial Option");
            }
            if (err.IsOk)
            {
                // Setting names are case-sensitive.
                switch (setting)
                {
                    case "uartBaud":
                        serialOpt.Baud = num;
                        break;
                    case "uartDataBits":
                        serialOpt.DataBits = num;
                        break;
                    case "uartStopBits":
                        // The integer is cast straight to the System.IO.Ports enum without
                        // validation. For example, uartParity=2 gives Parity.Even and
                        // uartStopBits=1 gives StopBits.One.
                        serialOpt.StopBits = (StopBits)num;
                        break;
                    case "uartParity":
                        serialOpt.Parity = (Parity)num;
                        break;
                    default:
                        err = new CyErr("Not a valid serial setting");
                        break;
                }
            }

            return err;
        }

        public virtual CyErr ApplyProperties()
        {
            return m_channel.ApplySerialSettings(m_settings);
        }

        public CyErr ChannelConnect()
        {
            CyErr err = CyErr.Ok;
            // The steps run in the order target, settings, acquire, and each one is skipped once
            // an earlier one fails.
            m_target = GetTarget(m_channel);
            if (m_target == null)
            {
                err = new CyErr("No serial target");
            }
            if (err.IsOk)
            {
                err = ApplyProperties();
            }
            if (err.IsOk)
            {
                err = m_channel.Acquire((ICyUsableTarget)m_target);
            }
            return err;
        }

        public CyErr ChannelDisconnect()
        {
            CyErr err = CyErr.Ok;
            if (m_target != null)
            {
                err = m_channel.Unacquire((ICyUsableTarget)m_target);
            }
            return err;
        }

        public CyErr ReadData(int addr, int size, ref byte[] result)
        {
            // The size-based constructor marks the packet as a read and gives it an empty buffer
            // of that length.
            var packet = new CySerialPacket(size);
            CyErr err = m_channel.SendPacket(packet);
            // size bytes are copied whatever err is, so result must hold at least size bytes.
            System.Array.Copy(packet.Data, 0, result, 0, size);
            return err;
        }

        public CyErr WriteData(int addr, byte[] data)
        {
            // The packet wraps the caller's array itself and is marked as not a read.
            var packet = new CySerialPacket(data);
            CyErr err = m_channel.SendPacket(packet);
            return err;
        }

        public string SummaryInfo
        {
            get
            {
                return string.Empty;
            }
        }

        private static ICySerialTarget GetTarget(ICySerialChannel channel)
        {
            // Only the first target is taken. An empty list yields null.
            var bussIt = channel.Targets.GetEnumerator();
            if (!bussIt.MoveNext())
            {
                return null;
            }
            // The cast throws InvalidCastException if the first target is not an ICySerialTarget.
            ICySerialTarget firstSerialTarget = (ICySerialTarget)bussIt.Current;
            return firstSerialTarget;
        }
        #endregion
    }
}
