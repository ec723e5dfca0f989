/*
 * A one-byte switch for whether a BLE scan filters duplicate advertising reports: 0 off, 1 on.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyDuplicateFilterPolicy : byte
    {
        DISABLE_DUPLICATE_FILTERING = 0x00,
        ENABLE_DUPLICATE_FILTERING = 0x01
    }
}
