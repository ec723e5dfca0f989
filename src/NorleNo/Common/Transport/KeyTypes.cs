using System;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Key types combine bitwise in one byte; NONE is used when both key distribution masks are
    /// zero.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    [Flags]
    public enum KeyTypes : byte
    {
        NONE = 0x00, //it will be set to this value when both limits ie DIL and RIL = 0x00
        ENCRYPTION_INFORMATION = 0x01,
        IDENTITY_INFORMATION = 0x02,
        SIGNITURE_KEY = 0x04
    }
}
