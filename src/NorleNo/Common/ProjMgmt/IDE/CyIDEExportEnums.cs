/*
 * Classifies how an exported file takes part in an IDE build, and what kind of project is being
 * exported.
 */
namespace NorleNo.Common.ProjMgmt.IDE
{
    public enum CyIDEExportFileBuildTypeEnum
    {
        BUILD,
        EXCLUDE,
        STRICT,
        UNKNOWN
    }

    public enum CyIDEExportProjectTypeEnum
    {
        NORMAL,
        BOOTLOADER,
        BOOTLOADABLE,
        UNSUPPORTED
    }
}
