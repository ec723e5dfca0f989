/*
 * Bit flags for GATT characteristic properties, packed into one byte. Each member is a single bit,
 * so flags combine with bitwise OR: READ | NOTIFY gives 0x02 | 0x10 = 0x12.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    [Flags]
    public enum CyCharacteristicPropertiesFlags : byte
    {
        NONE = 0x00,
        BROADCAST = 0x01, 
        READ = 0x02, 
        WRITE_WITHOUT_RESPONSE = 0x04, 
        WRITE = 0x08, 
        NOTIFY = 0x10, 
        INDICATE = 0x20, 
        AUTHENTICATED_SIGNED_WRITES = 0x40,
        EXTENDED_PROPERTIES = 0x80
    }
}
