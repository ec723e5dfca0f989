/*
 * A one-byte BLE scan policy: accept every advertising packet, or only packets from whitelisted
 * devices.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyScanFilterPolicy : byte
    {
        ACCEPT_ALL_ADV_PACKETS = 0x00,
        ONLY_ACCEPT_ADV_PACKETS_FROM_WHITE_LIST = 0x01 
    }
}
