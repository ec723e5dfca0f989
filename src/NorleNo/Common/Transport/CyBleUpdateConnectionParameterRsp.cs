/*
 * An accept or reject reply to a BLE connection parameter update, stored in 16 bits.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyBleUpdateConnectionParameterRsp : UInt16
    {
        ACCEPTED = 0x0000,
        REJECTED = 0x0001
    }
}
