/*
 * Six selector kinds, EXIST 0 through NOT_VALID 5, used by CyBlockSelector.
 */
namespace NorleNo.Common.ProjMgmt.Library
{
    public enum CyBlockSelectorEnum
    {
        EXIST = 0,
        GENERIC = 1,
        DEVICE = 2,
        DEVICE_FAMILY = 3,
        ARCHITECTURE = 4,
        NOT_VALID = 5
    }
}
