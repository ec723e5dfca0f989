/*
 * A one-byte reply to a passkey request: 0x00 accepts it, 0x01 rejects it.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyPasskeyResponseStatus : byte
    {
        ACCEPTED = 0x00,
        REJECTED = 0x01
    }
}
