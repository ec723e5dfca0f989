/*
 * Describes one device found in a BLE scan as a bus target on its channel, turning the scan record
 * into a display name and a multi-line description. Both are computed once in the constructor and
 * returned unchanged by DisplayName and Description. The raw scan record stays available to other
 * code in the assembly through ScanData.
 */
using System;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport.Win32DeviceIO.BLE
{
    internal class CyBleTarget : CyGenericBus, ICyBleTarget
    {
        #region Constructors

        public CyBleTarget ( CyBleChannel channel, CyBlePacketParamScan scanData ) : base ( channel )
        {
            ScanData = scanData;

            // Either local-name AD entry sets the name, read as ASCII. Later entries overwrite
            // earlier ones, so the last matching entry in the advertisement wins.
            foreach ( var data in scanData.AdvertisementData )
            {
                if ( data.Type == CyBlePacketParamScan.CyBleADType.COMPLETE_LOCAL_NAME )
                {
                    Name = Encoding.ASCII.GetString ( data.Data );
                }
                else if ( data.Type == CyBlePacketParamScan.CyBleADType.SHORTENED_LOCAL_NAME )
                {
                    Name = Encoding.ASCII.GetString ( data.Data );
                }
            }

            {
                // The address is written byte by byte in BitConverter's order as two-digit hex
                // joined by colons. For example, bytes 0x0A, 0xFF, 0x01 give "0A:FF:01". The last
                // byte is appended after the loop, so no trailing colon is left.
                var addrBytes = BitConverter.GetBytes ( scanData.PeerBDAddr.Address );
                var addr = new StringBuilder ();
                for ( int i = 0; i < addrBytes.Length - 1; i++ )
                {
                    addr.Append ( addrBytes [i].ToString ( "X2" ) ).Append ( ":" );
                }

                addr.Append ( addrBytes [addrBytes.Length - 1].ToString ( "X2" ) );

                // Devices that advertise no name are shown by this address string.
                if ( string.IsNullOrEmpty ( Name ) )
                {
                    Name = addr.ToString ();
                }

                var desc = new StringBuilder ();

                desc.Append ( "Addr: " ).AppendLine ( addr.ToString () );

                desc.Append ( "Address Type: " ).AppendLine ( CyBleUtils.GetPrettyNameForEnum ( scanData.PeerBDAddr.AddressType ) );

                // RSSI is formatted with X2, so it appears as hexadecimal, not decimal.
                desc.Append ( "RSSI: " ).AppendLine ( scanData.Rssi.ToString ( "X2" ) );

                Desc = desc.ToString ();
            }
        }

        #endregion

        #region Access Methods

        internal readonly CyBlePacketParamScan ScanData;

        #endregion

        #region Public Properties

        public override string DisplayName
        {
            get
            {
                return Name;
            }
        }

        public override string Description
        {
            get
            {
                return Desc;
            }
        }

        #endregion

        #region Member Values

        private readonly string Name;
        private readonly string Desc;

        #endregion
    }
}
