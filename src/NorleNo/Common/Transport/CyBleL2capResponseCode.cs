/*
 * Result codes for an L2CAP connection request, stored as 16-bit values. Zero means success, and
 * the nonzero codes report a pending or refused connection.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// The enum is stored as UInt16 rather than Int32, so the Int32 storage analysis rule is
    /// suppressed.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyBleL2capResponseCode : UInt16
    {
        L2CAP_CONNECTION_SUCCESSFUL = 0x0000,
        L2CAP_CONNECTION_PENDING = 0x0001,
        L2CAP_CONNECTION_REFUSED_PSM_UNSUPPORTED = 0x0002,
        L2CAP_CONNECTION_REFUSED_SECURITY_BLOCK = 0x0003,
        L2CAP_CONNECTION_REFUSED_NO_RESOURCE = 0x0004
    }
}
