/*
 * Pairs one channel with one protocol it offers, forming a selectable port.
 * CreateTranportFromChannel yields a port for each protocol the channel lists that is also in the
 * caller's supported set. Each port builds a protocol-specific handler from settings, forwards
 * acquire, release and status calls to its channel, and decides whether a protocol filter shows
 * it. Equality and hashing use the channel reference and the protocol, so the same pair created
 * twice counts as one port.
 */
using System.Collections.Generic;

using NorleNo.Common.Transport.Settings;
using NorleNo.Common.Transport.DataTransfer;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    public class CyPort
    {
        private IBrinoVexChannel m_channel;
        private CyAutoDbgProtocol m_protocol;

        /// <summary>
        /// Joins the channel name with the protocol's enum name; a channel named A on SPI gives "A
        /// - SPI".
        /// </summary>
        public string Name { get { return m_channel.Name + " - " + m_protocol.ToString(); } }
        public IBrinoVexChannel Channel { get { return m_channel; } }
        public CyAutoDbgProtocol Protocol { get { return m_protocol; } }

        /// <summary>
        /// This is a lazy iterator, so nothing runs until it is enumerated. Output order follows
        /// channel.SupportedTransferTypes, and a protocol the channel lists twice yields two equal
        /// ports.
        /// </summary>
        public static IEnumerable<CyPort> CreateTranportFromChannel(IBrinoVexChannel channel, ICollection<CyAutoDbgProtocol> supportedProtocol)
        {
            foreach (CyAutoDbgProtocol protocol in channel.SupportedTransferTypes)
            {
                if (supportedProtocol.Contains(protocol))
                {
                    yield return new CyPort(channel, protocol);
                }
            }
        }
        public CyPort(IBrinoVexChannel channel, CyAutoDbgProtocol protocol)
        {
            m_channel = channel;
            m_protocol = protocol;
        }

        public IBrinoVexHandler CreateTransportHandler(IBrinoVexSettings settings)
        {
            // Stays null when the protocol has no case below, when the channel lacks the matching
            // channel interface, or when settings are not the matching settings type; callers must
            // handle null.
            IBrinoVexHandler transferHandler = null;
            switch (Protocol)
            {
                case CyAutoDbgProtocol.I2C:
                    if ((Channel is ICyI2cChannel) && (settings is ICyI2cSettings))
                    {
                        transferHandler = (Channel as ICyI2cChannel).GetTransportHandler(settings as ICyI2cSettings);
                    }
                    break;
                case CyAutoDbgProtocol.SPI:
                    if ((Channel is ICySpiChannel) && (settings is ICySpiSettings))
                    {
                        transferHandler = (Channel as ICySpiChannel).GetTransportHandler(settings as ICySpiSettings);
                    }
                    break;
                case CyAutoDbgProtocol.USB:
                    if ((Channel is ICyUsbChannel) && (settings is ICyUsbSettings))
                    {
                        transferHandler = (Channel as ICyUsbChannel).GetTransportHandler(settings as ICyUsbSettings);
                    }
                    break;
                case CyAutoDbgProtocol.UART:
                    if ((Channel is ICySerialChannel) && (settings is ICySerialSettings))
                    {
                        transferHandler = (Channel as ICySerialChannel).GetTransportHandler(settings as ICySerialSettings);
                    }
                    break;
                case CyAutoDbgProtocol.BLE:
                    if ((Channel is ICyBleChannel) && (settings is ICyBleSettings))
                    {
                        transferHandler = (Channel as ICyBleChannel).GetTransportHandler(settings as ICyBleSettings);
                    }
                    break;
            }

            return transferHandler;
        }

        public string GetStatusReport()
        {
            return m_channel.GetStatusReport(true);
        }

        public CyErr UnacquireChannel()
        {
            return m_channel.UnacquireChannel();
        }

        public CyErr AcquireChannel()
        {
            return m_channel.AcquireChannel();
        }

        public bool MatchFilter(ICyProtocolFilterSetting filter)
        {
            // Starts false, so a protocol with no case here is never shown.
            bool match = false;
            switch (Protocol)
            {
                case CyAutoDbgProtocol.BLE:
                    match |= filter.FilterShowBle;
                    break;
                case CyAutoDbgProtocol.I2C:
                    match |= filter.FilterShowI2c;
                    break;
                case CyAutoDbgProtocol.SPI:
                    match |= filter.FilterShowSpi;
                    break;
                case CyAutoDbgProtocol.UART:
                    match |= filter.FilterShowUart;
                    break;
                case CyAutoDbgProtocol.USB:
                    // A USB port matches if any USB target on its channel passes. A channel with
                    // no USB targets never matches, even with FilterShowUsb set.
                    foreach (IBrinoVexTarget target in m_channel.Targets)
                    {
                        ICyUsbTarget uTarget = target as ICyUsbTarget;
                        if (uTarget != null)
                        {
                            bool usbmatch = filter.FilterShowUsb;
                            uint testValue;
                            // An empty PID or VID filter is not checked. A non-empty one is read
                            // as hex with "0x" prepended, so "1A2B" compares against 0x1A2B.
                            if (!string.IsNullOrEmpty(filter.FilterUsbPid))
                            {
                                CyBasic.ParseUnsignedIntegerStrict("0x" + filter.FilterUsbPid, out testValue);
                                // Narrows the result with AND, so FilterShowUsb false keeps
                                // usbmatch false whatever the IDs are.
                                usbmatch &= (testValue == uTarget.ProductID);
                            }
                            if (!string.IsNullOrEmpty(filter.FilterUsbVid))
                            {
                                CyBasic.ParseUnsignedIntegerStrict("0x" + filter.FilterUsbVid, out testValue);
                                usbmatch &= (testValue == uTarget.VendorID);
                            }
                            match |= usbmatch;
                        }
                    }
                    break;
            }
            return match;
        }

        public override bool Equals(object obj)
        {
            CyPort comp = obj as CyPort;
            if (comp == null) return false;
            // Channels are compared with ==, which is reference equality because the field is an
            // interface type.
            return (m_channel == comp.m_channel) && (m_protocol == comp.m_protocol);
        }

        public override int GetHashCode()
        {
            // XOR of the two parts keeps equal ports at equal hashes, which matches Equals.
            return m_channel.GetHashCode() ^ m_protocol.GetHashCode();
        }
    }
}
