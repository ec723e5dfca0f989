/*
 * Keeps a set of BLE channels for serial ports whose friendly name contains the KitProg USB-UART
 * text and whose device passes the BLE dongle check. It reuses the serial manager's registry
 * monitor thread, events and disposal. It overrides only the refresh, so that channels are keyed
 * by the descriptive name. Channels that have vanished are disposed after listeners have been
 * notified.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using NorleNo.Common.Transport.Win32DeviceIO.Serial;

namespace NorleNo.Common.Transport.Win32DeviceIO.BLE
{
    /// <summary>
    /// Bluetooth Low Energy Channel Manager
    /// </summary>
    [Guid ( "4C1BD03E-CE2E-4aaa-807F-EC19D09D4A1D" )]
    public class CyBleChannelMgr : CySerialChannelMgr
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public CyBleChannelMgr ()
        {

        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns this class's own GuidAttribute value, so the BLE manager is told apart from the
        /// serial manager it derives from.
        /// </summary>
        public override Guid Guid
        {
            get { return typeof (CyBleChannelMgr).GUID; }
        }

        #endregion

        #region ICyChannelMgr overrides

        /// <summary>
        /// Gets the Serialized name
        /// </summary>
        public override string Serialize
        {
            get
            {
                return SERIALIZED_NAME;
            }
        }

        #endregion

        #region Updated Channel Overrides

        /// <summary>
        /// Updates channels
        /// </summary>
        protected override void UpdateChannels ()
        {
            // Holds every channel known before the refresh. Each one still present is removed from
            // it below, so what remains at the end is the set that disappeared and must be
            // disposed.
            LinkedList<IBrinoVexChannel> old;
            Dictionary<string, IBrinoVexChannel> current;

            lock ( BrinoVexUtils.TransportLock )
            {
                // Both copies are taken under the lock, so the slow port and WMI scan below runs
                // on a stable snapshot without holding the lock.
                old = new LinkedList<IBrinoVexChannel> ( m_channels.Values );

                current = new Dictionary<string, IBrinoVexChannel> ( m_channels );
            }

            string[] ports = SerialPort.GetPortNames ();
            IEnumerable<string> portInfo = GetCOMPortDetailedNames ();

            bool added = false;
            var tmp = new Dictionary<string, IBrinoVexChannel> ();

            // Only WMI captions containing the KitProg text are considered. The caption is the
            // key, so a port whose caption changes is treated as removed and added again.
            foreach ( string descriptiveName in from name in portInfo
                                                where name.Contains ( KITPROG_USB_UART_NAME )
                                                select name )
            {
                if ( current.ContainsKey ( descriptiveName ) )
                {
                    tmp [descriptiveName] = current [descriptiveName];
                    old.Remove ( current [descriptiveName] );
                }
                else
                {
                    // Finds the bare port name inside the caption. The closing parenthesis stops
                    // COM1 from matching "(COM10)", so "KitProg USB-UART (COM10)" with ports COM1
                    // and COM10 yields COM10. If nothing matches, the port is skipped.
                    string name = ports.FirstOrDefault ( s => descriptiveName.Contains ( "(" + s + ")" ) );

                    if ( !string.IsNullOrEmpty ( name ) )
                    {
                        var hw = new CyBleChannel ( this, name, descriptiveName );
                        // Only devices that pass the dongle check are kept. Others are not stored,
                        // so they are probed again on the next refresh.
                        if ( hw.IsBleDongle() )
                        {
                            tmp [descriptiveName] = hw;
                            added = true;
                        }
                    }
                }
            }

            lock ( BrinoVexUtils.TransportLock )
            {
                // The dictionary is swapped as a whole, so readers of Channels never see a
                // half-built set.
                m_channels = tmp;
            }

            // Events fire after the swap and before removed channels are disposed, so handlers
            // already see the new set.
            TriggerEvents ( added, old.Count > 0 );

            foreach ( var channel in old )
            {
                ((CyBleChannel) channel).Dispose ();
            }
        }

        #endregion

        #region IDisposable Overrides

        /// <summary>
        /// Dispose function that allows inheriting classes to choose what disposes.
        /// </summary>
        /// <param name="wasUser"></param>
        protected override void Dispose ( bool wasUser )
        {
            // Dispose the managed resources
            if ( wasUser )
            {
                // Dispose the hardware
                foreach ( var channel in m_channels.Values )
                {
                    ((CyBleChannel) channel).Dispose ();
                }
            }

            // Call base dispose
            base.Dispose ( wasUser );
        }

        #endregion

        #region Constance
        private const string SERIALIZED_NAME = "BLE";
        /// <summary>
        /// Substring matched against WMI device captions to pick KitProg UART ports. It is
        /// internal, so other code in the assembly can use the same text.
        /// </summary>
        internal const string KITPROG_USB_UART_NAME = "KitProg USB-UART";
        #endregion
    }
}
