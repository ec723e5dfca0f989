/*
 * Adapts an I2C channel to the generic read/write handler interface, and can place a one- or
 * two-byte sub-address in front of each transfer. SetParameter stores the address and sub-address
 * size in the options wrapper and also forwards the setting to the channel. ChannelConnect applies
 * the settings, enumerates devices and acquires the first target found. ReadData and WriteData
 * then build CyI2cPacket objects addressed to m_options.Address and turn a missing acknowledge
 * into an error; both need ChannelConnect to have set m_target first.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.DataTransfer
{
    public class CyI2cTransportHandler : IBrinoVexHandler
    {
        #region Members
        /// <summary>
        /// These are the valid values of m_options.SubAddressSize. Each index equals the number of
        /// sub-address bytes sent, and 0 means none.
        /// </summary>
        private const int SUBADDR_IDX_IGNORE = 0;
        private const int SUBADDR_IDX_1BYTE = 1;
        private const int SUBADDR_IDX_2BYTE = 2;
        private const int MAX_TRANSFER_SIZE = 32;
        private ICyI2cChannel m_channel;
        private CyI2cOptionsWrapper m_options;
        private ICyI2cTarget m_target;
        #endregion

        #region constructor

        public CyI2cTransportHandler(ICyI2cChannel channel, CyI2cOptionsWrapper options)
        {
            m_channel = channel;
            m_options = options;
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
            // The size is a fixed 32 bytes, unlike the BLE handler, which asks its channel.
            get { return MAX_TRANSFER_SIZE; }
        }

        public int MemoryOffsetSize
        {
            get
            {
                int offsetSize = 0;
                // Without sub-address support the offset is 0. An index outside 0 to 2 also yields
                // 0 here, while ReadData and WriteData turn such an index into an error.
                if (m_options.SupportSubAddress)
                {
                    switch (m_options.SubAddressSize)
                    {
                        case SUBADDR_IDX_IGNORE:
                            offsetSize = 0;
                            break;
                        case SUBADDR_IDX_1BYTE:
                            offsetSize = 1;
                            break;
                        case SUBADDR_IDX_2BYTE:
                            offsetSize = 2;
                            break;
                    }
                }

                return offsetSize;
            }
        }

        public CyErr SetParameter(string protocol, string setting, string value)
        {
            CyErr err = CyErr.Ok;

            // Setting names are compared ignoring case under the current culture.
            if (string.Equals(setting, "i2cAddress", System.StringComparison.CurrentCultureIgnoreCase))
            {
                int address;
                if (CyBasic.ParseIntegerStrict(value, out address))
                {
                    m_options.Address = address;
                }
                else
                {
                    err = new CyErr(string.Format(@"Unable to parse value: {0} to integer", value));
                }
            }
            else if (string.Equals(setting, "i2cSubAddressSize", System.StringComparison.CurrentCultureIgnoreCase))
            {
                int subAddrSize;
                if (CyBasic.ParseIntegerStrict(value, out subAddrSize))
                {
                    m_options.SubAddressSize = subAddrSize;
                }
                else
                {
                    err = new CyErr(string.Format(@"Unable to parse value: {0} to integer", value));
                }
            }

            // When parsing succeeded, every setting is passed on to the channel, including the two
            // handled above and any name not recognized here. A channel that is not configurable
            // returns an error even after the value was stored in the options.
            if (err.IsOk)
            {
                ICyConfigurableChannel config = m_channel as ICyConfigurableChannel;
                if (config != null)
                {
                    config.SetParameter(protocol, setting, value);
                }
                else
                {
                    err = new CyErr("Channel is not configurable");
                }
            }

            return err;
        }

        public virtual CyErr ApplyProperties()
        {
            // Only the Settings part of the options wrapper is passed to the channel.
            return m_channel.ApplyI2cSettings(m_options.Settings);
        }

        public virtual CyErr ChannelConnect()
        {
            // EnumerateDevices runs even when applying the settings failed. That failure still
            // skips target selection and is wrapped in the CommErrConfiguring message.
            CyErr err = ApplyProperties();
            bool wasStored;
            m_channel.EnumerateDevices(true, out wasStored);
            if (err.IsOk)
            {
                try
                {
                    // Only the first enumerated target is taken. Any exception here, or a first
                    // item that is not an ICyI2cTarget, leaves m_target null and produces
                    // I2cSetupError below.
                    var bussIt = m_channel.Targets.GetEnumerator();
                    bussIt.MoveNext();
                    m_target = bussIt.Current as ICyI2cTarget;
                }
                catch
                {
                    m_target = null;
                }

                ICyUsableTarget usableTarget = m_target as ICyUsableTarget;
                if (usableTarget != null)
                {
                    err = m_channel.Acquire(usableTarget);
                }
                else
                {
                    err = new CyErr(resource.I2cSetupError);
                }
            }
            else
            {
                err = new CyErr(string.Format(resource.CommErrConfiguring, err.Message));
            }
            
            return err;
        }

        public virtual CyErr ChannelDisconnect()
        {
            CyErr err = CyErr.Ok;
            if (m_target != null)
            {
                err = m_channel.Unacquire((ICyUsableTarget)m_target);
            }
            return err;
        }

        public virtual CyErr ReadData(int addr, int size, ref byte[] result)
        {
            CyErr err = CyErr.Ok;

            if (m_target != null)
            {
                // writeData starts as a zero-filled buffer of size bytes. With a one- or two-byte
                // sub-address, this buffer becomes the read buffer and writeData is replaced by
                // the address bytes.
                var writeData = new byte[size];
                byte[] buffer = null;
                if (m_options.SupportSubAddress)
                {
                    var subAddressSize = m_options.SubAddressSize;
                    switch (subAddressSize)
                    {
                        case SUBADDR_IDX_IGNORE:
                            break;
                        case SUBADDR_IDX_1BYTE:
                            buffer = writeData;
                            // Only the low byte of addr is kept; for example, addr 0x1234 sends
                            // 0x34.
                            writeData = new[] { (byte)addr };
                            break;
                        case SUBADDR_IDX_2BYTE:
                            buffer = writeData;
                            // The high byte goes first, so addr 0x1234 sends 0x12 then 0x34.
                            writeData = new[] { (byte)(addr >> 8), (byte)(addr) };
                            break;
                        default:
                            err = new CyErr(resource.CommErrConfiguration);
                            break;
                    }
                }

                if (err.IsOk)
                {
                    // With no sub-address (support off, or index 0), the packet carries only the
                    // size-byte buffer. Otherwise the address bytes are passed as write data
                    // together with the read buffer.
                    var packet = buffer == null ? new CyI2cPacket(m_options.Address, true, writeData): new CyI2cPacket(m_options.Address, true, writeData, buffer);

                    err = m_channel.SendPacket(m_target, packet);
                    if (err.IsOk)
                    {
                        if (!packet.Ack)
                        {
                            err = new CyErr(resource.I2cErrorPacketAck);
                        }
                    }
                    // The copy depends only on Ack, not on err. It needs both result and
                    // packet.Result to hold at least size bytes, or Array.Copy throws.
                    if (packet.Ack)
                    {
                        System.Array.Copy(packet.Result, result, size);
                    }
                }
            }
            else
            {
                err = new CyErr(resource.CommErrNoConnection);
            }
            return err;
        }

        public virtual CyErr WriteData(int addr, byte[] data)
        {
            CyErr err = CyErr.Ok;
            if (m_target != null)
            {
                // The outgoing bytes are built as the sub-address followed by the data. With a
                // two-byte index, addr 0x0102 and data {0xAA} give {0x01, 0x02, 0xAA}. Index 0, or
                // no sub-address support, sends the caller's array unchanged.
                byte[] writeData = null;
                if (m_options.SupportSubAddress)
                {
                    int subAddressSize = m_options.SubAddressSize;
                    switch (subAddressSize)
                    {
                        case SUBADDR_IDX_IGNORE:
                            writeData = data;
                            break;
                        case SUBADDR_IDX_1BYTE:
                            writeData = new byte[data.Length + 1];
                            writeData[0] = (byte)(addr);
                            System.Array.Copy(data, 0, writeData, 1, data.Length);
                            break;
                        case SUBADDR_IDX_2BYTE:
                            writeData = new byte[data.Length + 2];
                            writeData[0] = (byte)(addr >> 8);
                            writeData[1] = (byte)(addr);
                            System.Array.Copy(data, 0, writeData, 2, data.Length);
                            break;
                        default:
                            // An unknown index sends nothing and returns CommErrNoConfiguration.
                            err = new CyErr(resource.CommErrNoConfiguration);
                            break;
                    }
                }
                else
                {
                    writeData = data;
                }

                if (err.IsOk)
                {
                    var packet = new CyI2cPacket(m_options.Address, false, writeData);
                    err = m_channel.SendPacket(m_target, packet);
                    if (err.IsOk)
                    {
                        // A transfer that the channel reports as sent still fails here when the
                        // device did not acknowledge.
                        if (!packet.Ack)
                        {
                            err = new CyErr(resource.I2cErrorPacketAck);
                        }
                    }
                }
            }
            else
            {
                err = new CyErr(resource.CommErrNoConnection);
            }
            return err;
        }

        public string SummaryInfo
        {
            get
            {
                string summary = string.Empty;
                if (m_options != null)
                {
                    // The address is formatted as a decimal integer; for example, 80 gives "I2C
                    // Address: 80".
                    summary = string.Format("I2C Address: {0}", m_options.Address);
                }
                return summary;
            }
        }
        #endregion
    }
}
