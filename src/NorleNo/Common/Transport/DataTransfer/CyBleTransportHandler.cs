/*
 * Moves data over a BLE channel for the generic read/write handler interface. Writes go straight
 * to the channel. Reads do not query the device; they wait for a characteristic-value notification
 * that EventReceived stores in m_readResult, which ReadData hands out once and then clears. The
 * target comes from either the CyBleOptions callback or the bleTargetDevice setting;
 * ChannelConnect latches it into m_target and ChannelDisconnect releases it. ChannelConnect must
 * succeed before reads can work, because that is where the notification handler is attached.
 */
using System;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.Transport.GUI;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.DataTransfer
{
    public class CyBleTransportHandler : IBrinoVexHandler
    {
        #region members
        private ICyBleChannel m_channel;
        private CyBleOptions m_options;  
        private ICyBleTarget m_target;
        private ICyBleSettings m_settings;

        /// <summary>
        /// Holds the latest notification payload, written by the channel's event callback and
        /// consumed by ReadData. A second notification that arrives before a read replaces the
        /// first.
        /// </summary>
        private byte[] m_readResult;

        /// <summary>
        /// Holds the target chosen so far, set by UpdateBleTarget or SetParameter. It is used only
        /// after ChannelConnect copies it into m_target.
        /// </summary>
        private ICyBleTarget m_bleTarget;
        #endregion

        #region constructor
        public CyBleTransportHandler(ICyBleChannel channel, ICyBleSettings settings)
        {
            m_channel = channel;
            // UpdateBleTarget is handed to the options object so that a target picked there lands
            // in m_bleTarget.
            m_options = new CyBleOptions(channel, settings, UpdateBleTarget);
            m_settings = settings;
        }
        #endregion

        #region events
        // we are only interested in gatt read notifications
        void EventReceived(object sender, CyBleEventPacket packet)
        {
            // Only packets with this opcode are cast. The explicit cast assumes every such packet
            // is a CyBleEvtCharacteristicValueNotification and throws InvalidCastException
            // otherwise.
            if (packet.OpCode == 0x060C)
            {
                CyBleEvtCharacteristicValueNotification notification = (CyBleEvtCharacteristicValueNotification)packet;
                m_readResult = notification.Value;              
            }
        }
       
        #endregion

        private void UpdateBleTarget(ICyBleTarget target)
        {
            m_bleTarget = target;
        }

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
            get { return m_channel.NegotiatedMaxTransferSize; }
        }

        public int MemoryOffsetSize
        {
            get { return 0; }
        }

        public CyErr SetParameter(string protocol, string setting, string value)
        {
            CyErr err = CyErr.Ok;

            // Setting names are matched case-sensitively, and any name not listed returns the
            // Unknown setting error.
            switch (setting)
            {
                case "bleScan":
                    int time;
                    // A value that does not parse skips the scan and still returns Ok. The sleep
                    // blocks the caller for that many milliseconds while the scan runs.
                    if (CyBasic.ParseIntegerStrict(value, out time))
                    {
                        // scan for set amount of time and close out
                        m_channel.StartScan();
                        Thread.Sleep(time);
                        m_channel.StopScan();
                    }
                    break;
                case "bleSecurityLevel":
                    CyLocalDeviceSecurityLevel securityLevel;
                    if (!Enum.TryParse(value, true, out securityLevel))
                    {
                        err = new CyErr(@"Unsupported {0}={1}", setting, value);
                    }

                    if (err.IsOk)
                    {
                        m_options.DeviceSecurity = securityLevel;
                    }
                    break;
                case "bleIOCapabilities":
                    CyDeviceIoCapability ioCapability;
                    if (!Enum.TryParse(value, true, out ioCapability))
                    {
                        err = new CyErr(@"Unsupported {0}={1}", setting, value);
                    }

                    if (err.IsOk)
                    {
                        m_options.IoCapabilities = ioCapability;
                    }
                    break;
                case "blePasskey":
                    uint passkey;
                    if (CyBasic.ParseUnsignedIntegerStrict(value, out passkey))
                    {
                        m_options.EncryptionKey = passkey;
                    }
                    else
                    {
                        err = new CyErr(@"Failed to parse to unsigned integer");
                    }
                    break;
                case "bleTargetDevice":
                    bool found = false;
                    // Every target is checked even after a match. A second target with the same
                    // DisplayName sets an error, but m_bleTarget keeps the first match. Because
                    // found stays true, the not-found error below is not raised.
                    foreach (ICyBleTarget bleTarget in m_channel.Targets)
                    {
                        if (string.Equals(bleTarget.DisplayName, value))
                        {
                            // found
                            if (found)
                            {
                                err = new CyErr(string.Format("Multiple BLE target with name {0} found", value));
                            }
                            else
                            {
                                m_bleTarget = bleTarget;
                                found = true;
                            }
                        }
                    }

                    if (!found)
                    {
                        err = new CyErr(string.Format("BLE target {0} not found", value));
                    }
                    break;
                default:
                    err = new CyErr("Unknown setting: " + setting);
                    break;
            }

            return err;
        }

        public virtual CyErr ApplyProperties()
        {
            return m_channel.ApplyBleSettings(m_settings);
        }

        public CyErr ChannelConnect()
        {
            CyErr err = CyErr.Ok;

            // The target is copied here so that later changes to m_bleTarget do not change which
            // target ChannelDisconnect releases.
            m_target = m_bleTarget;  

            if (m_target != null)
            {
                err = ApplyProperties();
            }
            else
            {
                err = new CyErr(resource.BleErrorNoTarget);
            }

            if (err.IsOk)
            {
                err = m_channel.Acquire((ICyUsableTarget)m_target);                
            }

            if (err.IsOk)
            {
                // The handler is attached only after a successful acquire; without it, ReadData
                // would always time out.
                m_channel.OnNotificationReceived += EventReceived;
            }

            return err;
        }

        public CyErr ChannelDisconnect()
        {
            CyErr err = CyErr.Ok;

            if(m_target != null)
            {
                err = m_channel.Unacquire((ICyUsableTarget)m_target);
            }
           
            // Detaching runs even if Unacquire failed or the handler was never attached, and
            // removing a handler that is not attached has no effect.
            m_channel.OnNotificationReceived -= EventReceived;
            return err;
        }
        
        public CyErr ReadData(int addr, int size, ref byte[] result)
        {
            CyErr err = CyErr.Ok;

            // wait for notification to read result
            for (int tries = 100; tries > 0 && m_readResult == null; tries--)
            {
                // Polls up to 100 times at 10 ms each, about one second in total. addr and size
                // are not used, and the whole stored array is returned whatever its length.
                System.Threading.Thread.Sleep(10);
            }

            if (m_readResult != null)
            {
                result = m_readResult;
                // Clearing the field makes each notification readable only once, so the next
                // ReadData waits for a new one.
                m_readResult = null;
            }
            else
            {
                err = new CyErr(resource.BleErrorTimeOut);
            }

            return err;
        }

        public CyErr WriteData(int addr, byte[] data)
        {
            // addr is ignored, and the bytes are sent as one packet.
            CyErr err = m_channel.SendPacket(data);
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
