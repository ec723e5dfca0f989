/*
 * A one-byte setting for whether the local BLE device supports bonding, 0x00 or 0x01.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyLocalDeviceBonding : byte
    {
        NO_BONDING =  0x00, //no bonding is supported
        BONDING_SUPPORTED = 0x01
    }
}
