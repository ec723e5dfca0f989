/*
 * A one-byte BLE scan mode: 0x00 scans passively, 0x01 scans actively.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
     [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyScanType : byte
    {
        PASSIVE_SCAN = 0x00,
        ACTIVE_SCAN = 0x01
    }
}
