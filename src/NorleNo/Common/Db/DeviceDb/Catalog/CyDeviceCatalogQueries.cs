/*
 * Declares three small enumerations for device-catalog queries; only the relative silicon revision
 * enum is a combinable bit mask.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using NorleNo.Common.Db.DeviceDb.Properties;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public enum CyAutoDevSelectorResults
    {
        Unknown,
        No,
        Error,
        Likely,
        Yes
    }

    internal enum CyDcPrimaryContainer
    {
        HARDWARE_ARCHITECTURE,
        HARDWARE_DIE,
        MARKETING_FAMILY
    }


    /// <summary>
    /// OLDER, EQUIVALENT and NEWER are separate bits, so they can be combined, while INVALID (0)
    /// means no bit is set.
    /// </summary>
    [Flags]
    public enum CyDcSiRevRelative
    {
        INVALID = 0x0,
        OLDER = 0x1,
        EQUIVALENT = 0x2,
        NEWER = 0x4
    }
}
