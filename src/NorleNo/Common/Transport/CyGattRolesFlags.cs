using System;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Roles combine bitwise, so a device acting as both client and server has the value 0x03.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    [Flags]
    public enum CyGattRolesFlags : byte
    {
        NONE = 0x00, //to indicate none of the roles is enabled
        GATT_CLIENT = 0x01, 
        GATT_SERVER = 0x02
    }
}
