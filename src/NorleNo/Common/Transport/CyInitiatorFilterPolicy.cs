/*
 * A one-byte policy that connects either to a given peer address or through the whitelist.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyInitiatorFilterPolicy : byte
    {
        USE_PEER_DEVICE_ADDRESS = 0x00,
        USE_WHITELIST = 0x01 
    }
}
