using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    internal enum CyRBNodeColor
    {
        BLACK,
        RED,
    }

    /// <summary>
    /// The GUID and type mapper fix the identity of this enum across the type-mapping boundary, so
    /// the order of members must stay stable.
    /// </summary>
    [Guid("0DA96E3B-0964-448c-8D0F-9F8CB16C76E0")]
    [CyTypeMapper]
    public enum CyRegisterAccess
    {
        R,
        W,
        RW,
        RCLR,
        RCLRW,
        RWCLR,
        RWOCLR,
        RWOSET,
        RWZCLR,
    }

    public enum CySerializationMode
    {
        STANDARD,
        USER,
        ZZZ,
    }

    [Flags]
    public enum CySsModelRefreshReasons
    {
        NONE = 0x00,
        BGE_UPDATE = 0x01,
        POSSIBLE_SYMBOL_CHANGE = 0x02,
        DESIGN_TYPE_CACHE_CHANGE = 0x04,
        DWR_CHANGE = 0x08,
        DEVICE_CHANGE = 0x10,
        CUSTOMIZER_CHANGED = 0x20,
    }
}
