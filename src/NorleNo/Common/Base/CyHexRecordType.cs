/*
 * Record type codes stored as one byte, values 0 to 5, following the Intel HEX record types.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Base
{
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyHexRecordType : byte
    {
        DATA = 0,
        END_OF_FILE = 1,
        EXTENDED_SEGMENT_ADDRESS = 2,
        START_SEGMENT_ADDRESS = 3,
        EXTENDED_LINEAR_ADDRESS = 4,
        START_LINEAR_ADDRESS = 5,
    }
}
