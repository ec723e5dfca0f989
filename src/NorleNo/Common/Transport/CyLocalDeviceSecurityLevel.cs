using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// UNDEFINED is implicitly zero and sits outside the real levels, so a zero setting can be
    /// caught as unset.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyLocalDeviceSecurityLevel : byte
    {
        UNDEFINED,//cap value for error checking. feat : used in API layer.
        /// <summary>
        /// The high nibble picks the security mode and the low nibble picks the level, so 0x21 is
        /// mode 2, level 1.
        /// </summary>
        NO_SECURITY = 0x10,
        UNAUTHENTICATED_WITH_ENCRYPTION = 0x11,
        AUTHENTICATED_WITH_ENCRYPTION = 0x12,
        UNAUTHENTICATED_WITH_DATA_SIGNING = 0x21,
        AUTHENTICATED_WITH_DATA_SIGNING = 0x22
    }
}
