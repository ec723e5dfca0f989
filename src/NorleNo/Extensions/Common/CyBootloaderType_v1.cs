using System;

namespace NorleNo.Extensions.Common
{
    /// <summary>
    /// Bootloader type
    /// </summary>
    public enum CyBootloaderType_v1
    {
        /// <summary>
        /// Type not set
        /// </summary>
        NotSet = 0,
        /// <summary>
        /// SingleApp Type
        /// </summary>
        SingleApp = 1,
        /// <summary>
        /// MultiApp Type
        /// </summary>
        MultiApp = 2,
        /// <summary>
        /// Launcher Type
        /// </summary>
        Launcher = 3,
        /// <summary>
        /// Type not set: the instance's parameters decide
        /// </summary>
        Default = NotSet
    }

    /// <summary>
    /// Bootloader Checksum Type
    /// </summary>
    public enum CyBootloaderChecksumType_v1
    {
        /// <summary>
        /// Basic Bootlaoder Checksum
        /// </summary>
        BasicChecksum = 0,
        /// <summary>
        /// CRC16 Checksum
        /// </summary>
        CRC16 = 1
    }
}
