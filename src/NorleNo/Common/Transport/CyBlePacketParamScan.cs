/*
 * Models one scan result: an advertisement event type, the peer address, an RSSI byte and
 * advertisement data items, each encoded as length, type, then value. GetBytes writes the fixed
 * fields, a one-byte total for the items and then each item's own bytes. Parse reads the same
 * layout back from a CyByteStream, walking the items with a running count of consumed bytes
 * checked against that total.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBlePacketParamScan : ICyBlePacketParam
    {
        /// <summary>
        /// Byte storage matches the single byte this field occupies in GetBytes and Parse. Casting
        /// an unlisted byte in Parse keeps its numeric value; it does not become UNKNOWN.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
        public enum CyAdvertisementEventType : byte
        {
            CONNECTABLE_UNDIRECTED_ADVERTISING = 0,
            CONNECTABLE_DIRECTED_ADVERTISING = 1,
            SCANNABLE_UNDIRECTED_ADVERTISING = 2,
            NON_CONNECTABLE_UNDIRECTED_ADVERTISING = 3,
            SCAN_RESPONSE = 4,

            UNKNOWN = 0xFF
        }

        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
        public enum CyBleADType : byte
        {
            UNDEFINED = 0x00,
            FLAGS = 0x01,
            INCOMPLETE_16_BIT_SERVICE_UUID = 0x02,
            COMPLETE_16_BIT_SERVICE_UUID = 0x03,
            INCOMPLETE_32_BIT_SERVICE_UUID = 0x04,
            COMPLETE_32_BIT_SERVICE_UUID = 0x05,
            INCOMPLETE_128_BIT_SERVICE_UUID = 0x06,
            COMPLETE_128_BIT_SERVICE_UUID = 0x07,
            SHORTENED_LOCAL_NAME = 0x08,
            COMPLETE_LOCAL_NAME = 0x09,
            TX_POWER_LEVEL = 0x0A,
            DEVICE_ID = 0x10,
            SLAVE_CONNECTION_INTERVAL_RANGE = 0x12,
            SERVICE_SOLICITATION_16_BIT_UUID = 0x14,
            SERVICE_SOLICITATION_32_BIT_UUID = 0x1F,
            SERVICE_SOLICITATION_128_BIT_UUID = 0x15,
            SERVICE_DATA_16_BIT_UUID = 0x16,
            PUBLIC_TARGET_ADDRESS = 0x17,
            RANDOM_ADDRESS = 0x18,
            APPEARANCE = 0x19,
            ADVERTISING_INTERVAL = 0x1A,
            LE_BLUETOOTH_DEVICE_ADDRESS = 0x1B,
            LE_ROLE = 0x1C,
            SERVICE_DATA_32_BIT_UUID = 0x20,
            SERVICE_DATA_128_BIT_UUID = 0x21,
            MANUFACTURER_SPECIFIC_DATA = 0xFF
        }

        /// <summary>
        /// One length-type-value entry, where Data holds only the value bytes and the type is kept
        /// in a separate field.
        /// </summary>
        public class AdvertisementDataItem
        {
            public readonly CyBleADType Type;
            public readonly byte[] Data;

            public AdvertisementDataItem(CyBleADType type, byte[] data)
            {
                Type = type;
                Data = data;
            }

            public byte[] GetBytes()
            {
                // 1 byte for length, 1 byte for type + the data bytes
                var output = new byte[2 + Data.Length];
                // The length byte counts the type byte plus the data, so three data bytes give [4,
                // type, d0, d1, d2]. Data of more than 254 bytes cannot be expressed in this byte.
                output[0] = (byte)(Data.Length + 1);
                output[1] = (byte)Type;
                Array.Copy(Data, 0, output, 2, Data.Length);
                return output;
            }
        }

        /// <summary>
        /// Counts the event type, RSSI and advertisement length bytes; the address is added
        /// separately because GetBytes uses its actual encoded length.
        /// </summary>
        private const int BASE_SIZE = 3;

        public readonly CyAdvertisementEventType AdvEventType;
        public readonly CyBlePacketParamAddr PeerBDAddr;
        public readonly byte Rssi;
        public readonly AdvertisementDataItem[] AdvertisementData;

        public CyBlePacketParamScan(CyAdvertisementEventType advEventType, CyBlePacketParamAddr peerBDAddr, byte rssi, AdvertisementDataItem[] data)
        {
            AdvEventType = advEventType;
            PeerBDAddr = peerBDAddr;
            Rssi = rssi;
            AdvertisementData = data;
        }

        /// <summary>
        /// The sum of every item's encoded size (value plus length and type bytes), matching what
        /// AdvertisementDataItem.GetBytes emits; an empty array gives 0.
        /// </summary>
        private int AdvertisementDataLength
        {
            get
            {
                var result = 0;
                foreach (var item in AdvertisementData)
                {
                    result += item.Data.Length + 2;
                }
                return result;
            }
        }

        /// <summary>
        /// This hard-codes 10, while GetBytes uses BASE_SIZE plus the address's byte count, so the
        /// two agree only when the address encodes to 7 bytes.
        /// </summary>
        public int Size { get { return 10 + AdvertisementDataLength; } }

        public byte[] GetBytes()
        {
            var addr = PeerBDAddr.GetBytes();
            var advDataSize = (ushort)AdvertisementDataLength;
            var output = new byte[BASE_SIZE + addr.Length + advDataSize];

            output[0] = (byte)AdvEventType;
            Array.Copy(addr, 0, output, 1, addr.Length);
            output[1 + addr.Length] = Rssi;
            // The item total goes into a single byte, so only totals up to 255 are represented in
            // this field.
            output[2 + addr.Length] = (byte)advDataSize;

            // Items start right after the length byte; for example, with a 7-byte address the
            // first item is copied to offset 10.
            var offset = BASE_SIZE + addr.Length;
            foreach (var item in AdvertisementData)
            {
                var data = item.GetBytes();
                Array.Copy(data, 0, output, offset, data.Length);
                offset += data.Length;
            }
            return output;
        }

        public static CyBlePacketParamScan Parse(CyByteStream bytes)
        {
            // Fields are read in the same order GetBytes writes them, and the address parser
            // consumes however many bytes its own format needs.
            var advEventType = (CyAdvertisementEventType)bytes.ExtractUInt8();
            var peerBDAddr = CyBlePacketParamAddr.Parse(bytes);
            var rssi = bytes.ExtractUInt8();
            var advLength = bytes.ExtractUInt8();
            var items = new List<AdvertisementDataItem>();
            // idx counts bytes consumed inside the advertisement block: each item adds len through
            // idx += len, and the loop adds one for the length byte. With advLength 6 and items
            // [2,0x01,0x06] and [2,0x0A,0x00], idx goes 0, then 3, then 6, and the loop stops.
            for (var idx = 0; idx < advLength; idx++)
            {
                var len = bytes.ExtractUInt8();
                if (len == 0)
                {
                    // a zero length field carries no type or data
                    continue;
                }
                // Rejects an item whose length byte plus len would run past advLength. For
                // example, an item at idx 3 with len 3 gives 3 + 1 + 3 = 7 > 6 and throws.
                if (idx + 1 + len > advLength)
                {
                    throw new FormatException("Advertisement data item exceeds the advertisement data length.");
                }
                var type = (CyBleADType)bytes.ExtractUInt8();
                // len includes the type byte, so the value is len - 1 bytes long; len 1 gives an
                // empty data array.
                var data = new byte[len - 1];
                for (var idx2 = 0; idx2 < data.Length; idx2++)
                {
                    data[idx2] = bytes.ExtractUInt8();
                }
                items.Add(new AdvertisementDataItem(type, data));
                idx += len;
            }
            return new CyBlePacketParamScan(advEventType, peerBDAddr, rssi, items.ToArray());
        }
    }
}
