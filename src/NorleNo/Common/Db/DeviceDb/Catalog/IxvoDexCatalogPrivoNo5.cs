/*
 * Declares catalog types that have no behaviour of their own: an enum of external data keys,
 * string constants for pin package names, and an interface for a container that reports names, a
 * hardware architecture and silicon revisions. Package names are plain strings, and revisions
 * convert to and from int through the interface's two mapping methods.
 */
using NorleNo.Common.Base;
using System.Collections.Generic;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Members get implicit values 0 to 11 in declaration order, so inserting or reordering members
    /// changes their integer values.
    /// </summary>
    public enum CyDcExternalEnum
    {
        ARCH_DESCR,
        DATASHEETS,
        IMAGES,
        INTERRUPT_PRIORITY_INFO,
        PACKAGE,
        PROCESSORTYPE,
        UDB_COUNT,
        FLASH_ROW_LEN_BYTES,
        FLASH_ARRAY_SIZE_BYTE,
        ANALOG_DEV,
        ANALOG_DEV_SWITCH_NAMES,
        ANALOG_PARASITICS
    }

    /// <summary>
    /// These are const fields, so other assemblies compile the string values in; changing one needs
    /// those assemblies rebuilt.
    /// </summary>
    public static class CyDcPinPackage
    {
        public const string Package28SSOP = "28-SSOP";
        public const string Package30WLCSP = "30-WLCSP";
        public const string Package40QFN = "40-QFN";
        public const string Package44TQFP = "44-TQFP";
        public const string Package44QFN = "44-QFN";
        public const string Package48SSOP = "48-SSOP";
        public const string Package48QFN = "48-QFN";
        public const string Package49WLCSP = "49-WLCSP";
        public const string Package60BGA = "60-BGA";
        public const string Package60WLCSP = "60-WLCSP";
        public const string Package68QFN = "68-QFN";
        /// <summary>
        /// The TMA88X forms are separate strings, so an equality test does not match them against
        /// 68-QFN or 88-QFN.
        /// </summary>
        public const string Package68QFN_TMA88X = "68-QFN-TMA88X";
        /// <summary>
        /// The value is 84-BGA even though the constant's name says VFBGA; comparisons see only the
        /// string.
        /// </summary>
        public const string Package84VFBGA = "84-BGA";
        public const string Package88QFN = "88-QFN";
        public const string Package88QFN_TMA88X = "88-QFN-TMA88X";
        public const string Package100TQFP = "100-TQFP";
    }

    public interface ICyDcMarketingArchitecture : ICyDcContainer
    {
        string DisplayName { get; }

        string InternalName { get; }

        string MemberName { get; }

        string ArchMemberName { get; }

        ICyDcHardwareArchitecture HardwareArchitecture { get; }

        IEnumerable<CyDcSiliconRev> SiliconRevisions { get; }
        CyDcSiliconRev DefaultSiliconRevision { get; }

        /// <summary>
        /// The result is an int, and GetReverseSiliconRevMapping maps an int back to a
        /// CyDcSiliconRev.
        /// </summary>
        int GetSiliconRevMapping(CyDcSiliconRev rev);

        CyDcSiliconRev GetReverseSiliconRevMapping(int rev);

        /// <summary>The containers from this one up to its architecture.</summary>
        IEnumerable<ICyDcContainer> GetHierarchy();
    }
}
