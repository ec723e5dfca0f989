/*
 * Adapts an I2C channel to IBrinoVexHandler. ChannelConnect applies the options' settings,
 * enumerates devices, keeps the first target, and acquires it. ReadData and WriteData both depend
 * on that stored target. Each builds a CyI2cPacket for the options' device address and sends it
 * through the channel. Depending on the sub-address option, the memory offset goes in as one or
 * two big-endian bytes. A packet that goes through but is not acknowledged is reported as an ACK
 * error. ChannelDisconnect releases the target that connect acquired.
 */
using System;

using NorleNo.Common.Debugger.Transport.GUI;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Transport.DataTransfer
{
    public class CyI2cTransportHandler : IBrinoVexHandler
    {
        /// <summary>
        /// These are the option values of SubAddressSize. Each index equals the number of offset
        /// bytes it selects.
        /// </summary>
        private const int SUBADDR_IDX_IGNORE = 0;
        private const int SUBADDR_IDX_1BYTE = 1;
        private const int SUBADDR_IDX_2BYTE = 2;

        private const int MAX_TRANSFER_SIZE = 32;

        private ICyI2cChannel m_channel;

        private CyI2cOptionsWrapper m_options;

        /// <summary>
        /// Set only by ChannelConnect. While it is null, ReadData and WriteData return the
        /// no-connection error without sending anything.
        /// </summary>
        private ICyI2cTarget m_target;

        public CyI2cTransportHandler(ICyI2cChannel channel, CyI2cOptionsWrapper options)
        {
            m_channel = channel;
            m_options = options;
        }

        #region IBrinoVexHandler Members

        public BrinoVexOptions Options
        {
            get { return m_options; }
        }

        public int MaxTransferSize
        {
            get { return MAX_TRANSFER_SIZE; }
        }

        public virtual CyErr ApplyProperties()
        {
            return m_channel.ApplyI2cSettings(m_options.Settings);
        }

        public virtual CyErr ChannelConnect()
        {
            CyErr err;
            err = ApplyProperties();
            // go ahead and try to connect anyway
            m_channel.EnumerateDevices();
            // When the settings fail, the configuring error wraps the original message.
            // Enumeration has still run, but no target is taken.
            if (err.IsOk)
            {
                try
                {
                    // Only the first enumerated target is considered. An exception here leaves
                    // m_target null, and so does a first target that is not an ICyI2cTarget.
                    var enumerator = m_channel.Targets.GetEnumerator();
                    enumerator.MoveNext();
                    m_target = enumerator.Current as ICyI2cTarget;
                } 
                catch
                {
                    m_target = null;
                }
                // The target must also be an ICyUsableTarget to be acquired. Otherwise the setup
                // error is returned, and m_target keeps whatever value it was given.
                if (m_target as ICyUsableTarget != null)
                {
                    err = m_channel.Acquire((ICyUsableTarget)m_target);
		        }
                else
                {
				    err = new CyErr(resource.I2cSetupError );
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
            // Nothing is released if connect never stored a target. m_target itself is not reset
            // here.
            if (m_target != null)
            {
                err = m_channel.Unacquire((ICyUsableTarget)m_target);
            }
            return err;
        }

        public int MemoryOffsetSize
        {
            get
            {
                // Returns 0 when sub-addressing is off or the index is unrecognised. For example,
                // index 2 gives 2 offset bytes.
                int size = SUBADDR_IDX_IGNORE;
                if (m_options.SupportSubAddress)
                {
                    switch (m_options.SubAddressSize)
                    {
                        case SUBADDR_IDX_IGNORE:
                            size = 0;
                            break;
                        case SUBADDR_IDX_1BYTE:
                            size = 1;
                            break;
                        case SUBADDR_IDX_2BYTE:
                            size = 2;
                            break;
                    }
                }

                return size;
            }

        }

        public virtual CyErr ReadData(int addr, int size, ref byte[] data)
        {
            CyErr err = CyErr.Ok;
            if (m_target != null)
            {
                var bytes = new byte[size];
                byte[] offsetBytes = null;
                // With sub-addressing on, the size-byte receive buffer moves to the offsetBytes
                // argument. The address bytes become the packet's bytes. For example, addr 0x1234
                // with the 2-byte index gives {0x12, 0x34}.
                if (m_options.SupportSubAddress)
                {
                    int offsetIndex = m_options.SubAddressSize;
                    switch (offsetIndex)
                    {
                        case SUBADDR_IDX_IGNORE:
                            break;
                        case SUBADDR_IDX_1BYTE:
                            offsetBytes = bytes;
                            bytes = new[] {(byte) addr};
                            break;
                        case SUBADDR_IDX_2BYTE:
                            offsetBytes = bytes;
                            bytes = new[] {(byte) (addr >> 8), (byte) (addr)};
                            break;
                        // An unknown index yields a configuration error, and no packet is sent.
                        default:
                            err = new CyErr(resource.CommErrConfiguration);
                            break;
                    }
                }
                if (err.IsOk)
                {
                    // The true flag marks this packet as a read. Index 0, or sub-addressing off,
                    // sends only the empty buffer.
                    var p = offsetBytes == null
                                ? new CyI2cPacket(m_options.Address, true, bytes)
                                : new CyI2cPacket(m_options.Address, true, bytes, offsetBytes);
                    err = m_channel.SendPacket(m_target, p);

                    if (err.IsOk && (!p.Ack))
                    {
                        err = new CyErr(resource.I2cErrorPacketAck);
                    }
                    else if (err.IsOk)
                    {
                        // Copies the first size bytes of the result into the caller's existing
                        // array. data must therefore hold at least size bytes.
                        Array.Copy(p.Result, data, size);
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
                // Frames the write as offset bytes followed by the payload. For example, addr
                // 0x1234 with data {0xAA} and the 2-byte index gives {0x12, 0x34, 0xAA}. The
                // 1-byte index keeps only the low byte, 0x34.
                byte[] bytes = null;
                if (m_options.SupportSubAddress)
                {
                    switch (m_options.SubAddressSize)
                    {
                        case SUBADDR_IDX_IGNORE:
                            bytes = data;
                            break;
                        case SUBADDR_IDX_1BYTE:
                            bytes = new byte[data.Length + 1];
                            bytes[0] = (byte) addr;
                            Array.Copy(data, 0, bytes, 1, data.Length);
                            break;
                        case SUBADDR_IDX_2BYTE:
                            bytes = new byte[data.Length + 2];
                            bytes[0] = (byte) ((addr & 0xFF00) >> 8);
                            bytes[1] = (byte) (addr);
                            Array.Copy(data, 0, bytes, 2, data.Length);
                            break;
                        // This reports a different resource message than ReadData's unknown-index
                        // case.
                        default:
                            err = new CyErr(resource.CommErrNoConfiguration);
                            break;
                    }
                }
                else
                {
                    bytes = data;
                }
                if (err.IsOk)
                {
                    // The false flag marks a write. The whole frame goes out in a single packet.
                    var p = new CyI2cPacket(m_options.Address, false, bytes);
                    err = m_channel.SendPacket(m_target, p);

                    if (err.IsOk && (!p.Ack))
                    {
                        err = new CyErr(resource.I2cErrorPacketAck);
                    }
                }
            }
            else
            {
                err = new CyErr(resource.CommErrNoConnection);
            }
            return err;
        }
        #endregion
    }
}
